/*
 * Met when the castle's sovereign slot, reached through the town manager's building owner, holds a
 * villager.
 */
using Kingdom.Run.Town;
using TPLib;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialSovereignFilledCondition : TutorialCondition
    {
        public override bool IsConditionMet()
        {
            return TPSingleton<TownManager>.Instance.BuildingOwner.Castle.SovereignSlot.Villager != null;
        }
    }
}
