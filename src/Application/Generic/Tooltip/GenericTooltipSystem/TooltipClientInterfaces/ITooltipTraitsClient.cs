/*
 * Tooltip client that supplies the array of traits to list in its tooltip.
 */
using Kingdom.Run.Villager.Trait;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipTraitsClient : ITooltipClient
    {
        public Trait[] GetTraitsForTooltip();
    }
}
