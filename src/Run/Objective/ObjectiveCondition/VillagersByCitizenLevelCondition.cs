/*
 * Counts citizen level-up events that land a villager exactly on the targeted level, and is met
 * once that count reaches the target amount; each matching event logs progress and re-evaluates.
 */
using Kingdom.Run.Villager.Citizen;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks if the amount of villagers at the targeted level reached the target amount.
    /// </summary>
    public class VillagersByCitizenLevelCondition : ObjectiveCondition
    {
        [SerializeField]
        private int targetedLevel = 0;
        [SerializeField]
        private int targetedAmountOfVillagers = 0;

        /// <summary>
        /// Counts level-gain events, not current villagers: a villager who later levels past the
        /// target still counts.
        /// </summary>
        private int AmountOfVillagersAtTargetLevel { get; set; } = 0;

        protected override bool CheckConditionMet()
        {
            return this.AmountOfVillagersAtTargetLevel >= this.targetedAmountOfVillagers;
        }

        protected override void RegisterEvents()
        {
            Citizen.OnCitizenLevelGained += CitizenLevelGained;
        }

        protected override void UnregisterEvents()
        {
            Citizen.OnCitizenLevelGained -= CitizenLevelGained;
        }

        private void CitizenLevelGained(Villager.Villager villager)
        {
            if (this.IsConditionMet)
                return;

            // A gain to any other level is ignored; with target level 3, a villager going from 2
            // to 3 counts and one going from 3 to 4 does not.
            if (villager.Citizen.CurrentLevel != this.targetedLevel)
                return;

            this.AmountOfVillagersAtTargetLevel++;

            this.LinkedObjective.Owner.Log($"Achievement/Objective {this.LinkedObjective.Id}, A new villager with citizen level {targetedLevel}, progression : {this.AmountOfVillagersAtTargetLevel}/{this.targetedAmountOfVillagers}");

            UpdateConditionProgress();
        }
    }
}
