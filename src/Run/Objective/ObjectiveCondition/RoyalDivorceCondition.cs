/*
 * Becomes met when a married couple breaks up while one partner is the current sovereign. This is
 * checked just before the break-up through MarriedCouple.OnBeforeBreakingUp. Couples with an
 * exiled member are ignored, as are towns whose castle has no sovereign.
 */
using Framework.Save;
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks if the divorce was made by the Sovereign.
    /// </summary>
    public class RoyalDivorceCondition : ObjectiveCondition
    {
        private bool isValid = false;


        protected override bool CheckConditionMet()
        {
            return this.isValid;
        }

        protected override void RegisterEvents()
        {
            MarriedCouple.OnBeforeBreakingUp += CheckDivorce;
        }

        protected override void UnregisterEvents()
        {
            MarriedCouple.OnBeforeBreakingUp -= CheckDivorce;
        }

        private void CheckDivorce(MarriedCouple marriedCouple, MarriedCouple.EBreakUpSource breakUpSource)
        {
            if (this.IsConditionMet)
                return;

            if (marriedCouple.Partner.IsExiled || marriedCouple.Owner.IsExiled)
                return;

            // The null-conditional check rejects both a missing castle and a castle with no
            // sovereign, so the OwnerSlot lookups below only run when a sovereign exists.
            if (TownManager.Instance.BuildingOwner.Castle?.HasSovereign() != true)
                return;

            if (TownManager.Instance.BuildingOwner.Castle.OwnerSlot.Villager.Id != marriedCouple.Owner.Id && TownManager.Instance.BuildingOwner.Castle.OwnerSlot.Villager.Id != marriedCouple.Partner.Id)
                return;

            this.isValid = true;

            UpdateConditionProgress();
        }
    }
}
