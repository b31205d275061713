/*
 * Counts villagers in town who have a stat of a chosen category at or above a minimum value, and
 * is met once that count reaches a target. A villager becomes monitored when an age-step change
 * puts them in one of the targeted age steps. CheckStat is then subscribed to each of their stats
 * in the category, and the subscriptions are dropped when the villager leaves those steps or dies.
 * CheckStat maintains CurrentValidatedVillagers. Both collections are saved, and loading
 * re-subscribes to each monitored villager's stats.
 */
using Framework.Save;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Profiling;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks every <see cref="Stat"/> and their value.
    /// </summary>
    [Serializable]
    public class StatMinimumValueCondition : ObjectiveCondition, ISerializable
    {
        [SerializeField]
        private Stat.Stat.StatCategory statCategory = default;
        [SerializeField]
		private float minimumValue = 0;
        [SerializeField]
        private Profiling profiling = null;
        [SerializeField]
        private int minimumAmountOfVillagers = default;
        [SerializeField]
        private AgeStepId[] targetedAgeSteps = default;

        /// <summary>
        /// Maps a villager Id to the Id of the first stat that brought them to the minimum; there
        /// is one entry per villager however many of their stats qualify.
        /// </summary>
        public Dictionary<string, string> CurrentValidatedVillagers { get; set; } = new();

        /// <summary>
        /// Ids of villagers whose stats currently have CheckStat attached; it prevents doubled
        /// subscriptions when a villager moves between two targeted age steps.
        /// </summary>
        private HashSet<string> monitoredVillager = new();

        #region Init

        public override void Init()
        {
            base.Init();

            // Null collections are recreated before clearing, so Init leaves nothing monitored or
            // validated.
            this.monitoredVillager = this.monitoredVillager ?? new();
            this.monitoredVillager.Clear();

            this.CurrentValidatedVillagers = this.CurrentValidatedVillagers ?? new();
            this.CurrentValidatedVillagers.Clear();
        }

        #endregion

        protected override bool CheckConditionMet()
        {
            // Condition checks if the amount of villagers that have reached the minimum value is reached.
            return this.CurrentValidatedVillagers.Count >= this.minimumAmountOfVillagers;
        }

        #region RegisteringNunregistering
        protected override void RegisterEvents()
        {
            PhysicalAging.OnVillagerAgeStepChanged += this.CheckVillagerValidity;
            Villager.Villager.OnAVillagerDied += this.CheckOnVillagerDied;
        }

        protected override void UnregisterEvents()
        {
            PhysicalAging.OnVillagerAgeStepChanged -= this.CheckVillagerValidity;
            Villager.Villager.OnAVillagerDied -= this.CheckOnVillagerDied;
        }

        private void CheckVillagerValidity(Villager.Villager villager, AgeStepId ageStepId)
        {
            // Only age-step change events start or stop monitoring, so a villager already in a
            // targeted step before registration is not watched until their next step change.
            if (!this.targetedAgeSteps.Any(x => x == ageStepId))
            {
                // Leaving the targeted steps stops monitoring but keeps any existing entry in
                // CurrentValidatedVillagers.
                if (monitoredVillager.Contains(villager.Id))
                {
                    this.monitoredVillager.Remove(villager.Id);
                    UnsubscribeToVillagerStatEvents(villager);
                }
                return;
            }

            if (this.monitoredVillager.Contains(villager.Id))
                return;

            this.monitoredVillager.Add(villager.Id);
            SubscribeToVillagerStatEvents(villager);
        }

        private void CheckOnVillagerDied(Villager.Villager villager)
        {
            // Death only ends monitoring; a villager already validated keeps counting toward the
            // total.
            if (this.monitoredVillager.Contains(villager.Id))
            {
                monitoredVillager.Remove(villager.Id);
                UnsubscribeToVillagerStatEvents(villager);
            }
        }

        private void UnsubscribeToVillagerStatEvents(Villager.Villager villager)
        {
            foreach (Stat.Stat stat in villager.StatsOwner.GetStatsByCategory(this.statCategory))
                stat.OnThisStatChanged -= this.CheckStat;
        }

        private void SubscribeToVillagerStatEvents(Villager.Villager villager)
        {
            foreach (Stat.Stat stat in villager.StatsOwner.GetStatsByCategory(this.statCategory))
                stat.OnThisStatChanged += this.CheckStat;
        }
        #endregion

        /// <summary>
        /// Checks the stat's value and compares it to the minimum value.
        /// </summary>
        private void CheckStat(Stat.Stat stat)
        {
            if (this.IsConditionMet || stat.Category != this.statCategory)
                return;

            // Villagers not in town or not yet initialized are skipped without touching the map.
            if (!stat.StatsOwner.Villager.IsInTown || !stat.StatsOwner.Villager.IsInitialized)
                return;

            // If the minimum value is met. And the villager hasn't been added, then it's added to the collection.
            if (stat.GetFinalValue() >= this.minimumValue && !this.CurrentValidatedVillagers.ContainsKey(stat.StatsOwner.Villager.Id))
            {
                // Example with minimum 10: stat A reaching 12 adds the villager under A; stat B
                // then falling to 8 leaves the entry because it is keyed to A; only A falling
                // below 10 removes it.
                this.CurrentValidatedVillagers.Add(stat.StatsOwner.Villager.Id, stat.Id);
            }
            // If the minimum value is not met. And the villager is in the collection, then it's removed from the collection.
            // Also makes sure it's the correct stat that was checked and not one of their other stats.
            else if (stat.GetFinalValue() < this.minimumValue && this.CurrentValidatedVillagers.ContainsKey(stat.StatsOwner.Villager.Id) && this.CurrentValidatedVillagers[stat.StatsOwner.Villager.Id] == stat.Id)
            {
                this.CurrentValidatedVillagers.Remove(stat.StatsOwner.Villager.Id);
            }

            // Progress is re-evaluated after every qualifying stat change, even when the map did
            // not change.
            this.UpdateConditionProgress();
        }

        #region Serialization
        public override void Deserialize(ISerializedData serializedData)
        {
            StatMinimumValueConditionSerialized statMinimumValueCondition = serializedData as StatMinimumValueConditionSerialized;

            if (statMinimumValueCondition != null)
            {
                // Once the saved condition is met, nothing else is restored and no stat
                // subscriptions are made.
                this.IsConditionMet = statMinimumValueCondition?.IsConditionMet ?? false;

                if (this.IsConditionMet)
                    return;

                if ((statMinimumValueCondition.SavedValidatedVillagersIds is not null))
                    this.CurrentValidatedVillagers = new Dictionary<string, string>(statMinimumValueCondition.SavedValidatedVillagersIds);

                if (statMinimumValueCondition.SavedMonitoredVillagersIds is not null)
                {
                    this.monitoredVillager = new HashSet<string>(statMinimumValueCondition.SavedMonitoredVillagersIds);

                    // Each restored Id is resolved through the town's villager owner and its stats
                    // re-subscribed, so monitoring resumes after a load without a new age-step
                    // event.
                    foreach (string villagerId in this.monitoredVillager)
                        SubscribeToVillagerStatEvents(TownManager.Instance.VillagerOwner.GetVillagerById(villagerId));
                }
            }
        }

        public override ISerializedData Serialize()
        {
            StatMinimumValueConditionSerialized statMinimumValueCondition = new StatMinimumValueConditionSerialized { SavedValidatedVillagersIds = this.CurrentValidatedVillagers };

            statMinimumValueCondition.SavedMonitoredVillagersIds = this.monitoredVillager?.ToArray();

            statMinimumValueCondition.IsConditionMet = this.IsConditionMet;

            return statMinimumValueCondition;
        }

        public class StatMinimumValueConditionSerialized : ObjectiveConditionSerialized
        {
            public Dictionary<string, string> SavedValidatedVillagersIds { get; set; }
            public string[] SavedMonitoredVillagersIds { get; set; }
        }
        #endregion
    }
}
