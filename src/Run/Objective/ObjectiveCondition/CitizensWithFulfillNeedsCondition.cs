/*
 * Counts villagers whose citizen is at or above a minimum level and had every quantified need
 * satisfied this month; the condition is met once that count reaches amountOfVillagersNeeded.
 * Before each needs update, the villager's id is removed. After the update, it is added back only
 * if the villager still qualifies, so the set follows the latest update for each villager. Once
 * the condition is met additions stop, though the before-update handler still removes ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Citizen.Need;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    [Serializable]
    public class CitizensWithFulfillNeedsCondition : ObjectiveCondition
    {
        [SerializeField] private int amountOfVillagersNeeded;
        [SerializeField] private int minimumLevelOfCitizen;

        /// <summary>
        /// Ids of qualifying villagers; being a set, repeated updates for one villager count once.
        /// </summary>
        private HashSet<string> villagersWithNeedsFulfilled = new HashSet<string>();

        public override void Init()
        {
            base.Init();

            // Recreated if null, then cleared, so each Init starts the count from zero.
            villagersWithNeedsFulfilled ??= new HashSet<string>();
            villagersWithNeedsFulfilled.Clear();
        }
        
        protected override bool CheckConditionMet()
        {
            return villagersWithNeedsFulfilled.Count >= amountOfVillagersNeeded;
        }

        protected override void RegisterEvents()
        {
            NeedOwner.OnNeedsUpdated += NeedSatisfied;
            NeedOwner.OnBeforeNeedsUpdated += BeforeNeedSatisfied;
        }

        protected override void UnregisterEvents()
        {
            NeedOwner.OnNeedsUpdated -= NeedSatisfied;
            NeedOwner.OnBeforeNeedsUpdated -= BeforeNeedSatisfied;
        }

        private void BeforeNeedSatisfied(NeedOwner needOwner)
        {
            // Runs before every update, even after the condition is met, so a villager must
            // qualify again on each update to stay counted.
            if (villagersWithNeedsFulfilled?.Contains(needOwner.LinkedCitizen.Villager.Id) == true)
            {
                villagersWithNeedsFulfilled.Remove(needOwner.LinkedCitizen.Villager.Id);
            }
        }

        private void NeedSatisfied(NeedOwner needOwner)
        {
            if (IsConditionMet)
                return;
            
            // Citizens below the minimum level are not added, but progress is still refreshed
            // after this block.
            if (needOwner.LinkedCitizen.CurrentLevel >= minimumLevelOfCitizen)
            {
                // One unsatisfied need excludes the villager; with no quantified needs, Any
                // returns false and the villager qualifies.
                if(needOwner.QuantifiedNeeds.Any(x => !x.SatisfiedThisMonth))
                    return;

                villagersWithNeedsFulfilled.Add(needOwner.LinkedCitizen.Villager.Id);
                LinkedObjective.Owner.Log($"Achievement/Objective {LinkedObjective.Id}, new villagers with {minimumLevelOfCitizen} needs satisfied, progression : {villagersWithNeedsFulfilled.Count}/{amountOfVillagersNeeded}");
            }

            UpdateConditionProgress();
        }
    }
}
