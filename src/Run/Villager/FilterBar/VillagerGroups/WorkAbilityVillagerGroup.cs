/*
 * Catch-all group that accepts any villager. VillagerGroups fills it with every registered
 * villager when ordering by work ability and shows it under a single title.
 */
using TPLib.Localization;

namespace Kingdom.Run.Villager.FilterBar.VillagerGroups
{
    public class WorkAbilityVillagerGroup : VillagerGroup
    {
        public override VillagerGroup Copy()
        {
            WorkAbilityVillagerGroup copy = new WorkAbilityVillagerGroup();
            copy.AddRange(this);
            return copy;
        }

        public override string GetLabel()
        {
            return Localizer.Get("VillagerBar_VillagerGroupTitle_WorkAbility");
        }

        public override bool IsVillagerCompatible(Villager villager)
        {
            return true;
        }
    }
}
