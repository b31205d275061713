/*
 * Wraps a Trait into a new RefTrait that also carries a Direction and an alignment, which default
 * to Center and 1.
 */
namespace Kingdom.Run.Misc
{
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using Kingdom.Run.Villager.Trait;
    using TPLib.UI;

    public static class Extensions
    {
        public static RefTrait ToRefTrait(this Trait trait, Direction direction = Direction.Center, float alignment = 1f)
        {
            return new RefTrait()
            {
                Trait = trait,
                Direction = direction,
                Alignment = alignment,
            };
        }
    }
}
