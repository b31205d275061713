/*
 * Judges a couple while it breaks up, but only when the break-up source is one of the configured
 * ones. The couple's affinity is turned into a level through thresholdsTable, and that level is
 * compared with targetedAffinityLevel. Each qualifying break-up overwrites isValid until the
 * condition is met.
 */
using System.Linq;
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Affinity;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public class DivorceSwitchAffinityCondition : ObjectiveCondition
    {
        [SerializeField] private TPHelpers.E_GenericComparison comparison = TPHelpers.E_GenericComparison.GreaterThanOrEqualTo;
        [SerializeField] private int targetedAffinityLevel;
        [SerializeField] private DataFloatToIntTable thresholdsTable;
        [SerializeField] private MarriedCouple.EBreakUpSource[] breakUpSources;
        
        protected bool isValid;
        
        protected override bool CheckConditionMet()
        {
            return isValid;
        }

        protected override void RegisterEvents()
        {
            MarriedCouple.OnBeforeBreakingUp += CoupleIsBreakingUp;
        }

        protected override void UnregisterEvents()
        {
            MarriedCouple.OnBeforeBreakingUp -= CoupleIsBreakingUp;
        }

        private void CoupleIsBreakingUp(MarriedCouple marriedCouple, MarriedCouple.EBreakUpSource breakUpSource)
        {
            if (IsConditionMet)
                return;

            // Sources not in breakUpSources are ignored; an empty array ignores every break-up,
            // since All on an empty sequence is true.
            if (breakUpSources.All(x => x != breakUpSource))
                return;
            
            // The table turns the raw affinity into a level, and the comparison uses that level,
            // not the raw value.
            int currentAffinityLevel = thresholdsTable.GetValue(marriedCouple.CoupleAffinity.GetAffinity());
            isValid = currentAffinityLevel.GenericComparison(targetedAffinityLevel, comparison);

            UpdateConditionProgress();
        }
    }
}
