/*
 * Completes once the builder's consumed-ticket amount, reported by Builder.OnTicketsConsumed,
 * reaches targetedAmount.
 */
using Kingdom.Run.Building;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public class BuilderTicketsConsumedCondition : ObjectiveCondition
    {
        [SerializeField] private int targetedAmount = default;

        private int lastAmountUsed;
        
        protected override bool CheckConditionMet()
        {
            return lastAmountUsed >= targetedAmount;
        }

        protected override void RegisterEvents()
        {
            Builder.OnTicketsConsumed += TicketsConsumed;
        }

        protected override void UnregisterEvents()
        {
            Builder.OnTicketsConsumed -= TicketsConsumed;
        }

        private void TicketsConsumed(int newAmount)
        {
            if (IsConditionMet)
            { return; }

            // The event carries a running amount, so it replaces the stored value instead of being
            // added to it; after completion it is no longer updated.
            lastAmountUsed = newAmount;

            UpdateConditionProgress();
        }
    }
}
