/*
 * Group for villagers who are not adult and whose family lists a single parent entry that is the
 * villager itself. It leaves out the villager seated in the castle's owner slot when the castle
 * reports a sovereign.
 */
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.Villager.FilterBar.VillagerGroups
{
    public class OrphanVillagerGroup : VillagerGroup
    {
        public override VillagerGroup Copy()
        {
            OrphanVillagerGroup copy = new OrphanVillagerGroup();
            copy.AddRange(this);
            return copy;
        }

        public override string GetLabel()
        {
            return Localizer.Get("VillagerBar_VillagerGroupTitle_Orphan");
        }

        public override bool IsVillagerCompatible(Villager villager)
        {
            // Each step guards the next: without a town manager, building owner or castle, or
            // without a sovereign, no villager is excluded.
            bool isLastKing = TPSingleton<Town.TownManager>.Instance?.BuildingOwner?.Castle != null
                && TPSingleton<Town.TownManager>.Instance.BuildingOwner.Castle.HasSovereign()
                && TPSingleton<Town.TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager.Id == villager.Id;

            return villager.Family.Parents.Count == 1
                && villager.Family.Parents[0].Id == villager.Id
                && !villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult
                && !isLastKing;
        }
    }
}
