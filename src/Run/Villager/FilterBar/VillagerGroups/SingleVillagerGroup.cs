/*
 * Group for adult villagers with no partner in their married couple and no children; a null
 * children list counts as none.
 */
using TPLib.Localization;

namespace Kingdom.Run.Villager.FilterBar.VillagerGroups
{
    public class SingleVillagerGroup : VillagerGroup
    {
        public override VillagerGroup Copy()
        {
            SingleVillagerGroup copy = new SingleVillagerGroup();
            copy.AddRange(this);
            return copy;
        }

        public override string GetLabel()
        {
            return Localizer.Get("VillagerBar_VillagerGroupTitle_Single");
        }

        public override bool IsVillagerCompatible(Villager villager)
        {
            // Example: an adult with a partner but no children fails the first test and is left to
            // the family groups in VillagerGroups.
            return villager.Family.MarriedCouple.Partner == null
                && (villager.Family.Children == null || villager.Family.Children.Count == 0)
                && villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult;
        }
    }
}
