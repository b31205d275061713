/*
 * Which partner relations an affinity trait effect targets, or all of them.
 */
namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    public enum AffinityTarget
    {
        All,
        PartnerMarriage,
        PartnerRelation
    }
}
