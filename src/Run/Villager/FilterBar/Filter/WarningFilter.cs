/*
 * Matches villagers who need attention: homeless ones, non-babies without a building slot, and
 * otherwise settled villagers who are unmarried adults. AdaptUIToggles is empty, so no toggle is
 * synced.
 */
using Kingdom.Run.Villager.Identity;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    public class WarningFilter : Filter
    {
        public override Filter DeepCopy() => new WarningFilter();

        public override bool IsVillagerMatching(Villager villager)
        {
            if (base.IsVillagerMatching(villager))
                return true;

            bool isBaby = villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId == AgeStepId.Baby;
            // Counts as adult at the Adult step or any later step.
            bool isAdult = villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= AgeStepId.Adult;

            // Housed villagers that are employed or are babies only warn when they are unmarried
            // adults; all others fall through to true.
            if (villager.IsHomeless == false && (villager.BuildingSlot != null || isBaby == true))
                return villager.Family.MarriedCouple.IsMarried() == false && isAdult == true;

            return true;
        }

        protected override void AdaptUIToggles() { }
    }
}
