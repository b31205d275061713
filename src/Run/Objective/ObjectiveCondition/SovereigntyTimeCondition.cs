/*
 * Measures how long a sovereign held the castle by watching the castle owner slot. A villager
 * arriving in an empty slot records the crowning date from the TimeManager. When the slot later
 * empties, the code computes the whole days in power and compares them with the target using the
 * configured comparison. Only the reign that just ended is judged; the result goes into isValid
 * and is passed on through UpdateConditionProgress. The crowning date and reign flag are saved, so
 * a reign spanning a save and load is still measured.
 */
using Framework.Save;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Newtonsoft.Json;
using System;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks how many days a sovereign stayed in power before being overthrown.
    /// </summary>
    public class SovereigntyTimeCondition : ObjectiveCondition, ISerializable
    {
        [SerializeField]
        private TPHelpers.E_GenericComparison comparison = TPHelpers.E_GenericComparison.Equal;
        [SerializeField]
        private int targetedAmountOfDays = 0;

        /// <summary>
        /// Only read while sovereignAlreadyExists is true, and each place that sets that flag also
        /// sets this date.
        /// </summary>
        private DateTime crowningDate = DateTime.Now;
        private bool sovereignAlreadyExists = false;
        private bool isValid = false;

        protected override bool CheckConditionMet()
        {
            return this.isValid;
        }

        protected override void RegisterEvents()
        {
            TownManager.Instance.BuildingOwner.Castle.OwnerSlot.OnVillagerChanged += SovereignChanged;
        }

        protected override void UnregisterEvents()
        {
            TownManager.Instance.BuildingOwner.Castle.OwnerSlot.OnVillagerChanged -= SovereignChanged;
        }

        private void SovereignChanged(Villager.Villager villager)
        {
            if (this.IsConditionMet)
                return;

            // A new villager arriving while a reign is already recorded is ignored, so the
            // original crowning date stays in effect.
            if (villager != null && !this.sovereignAlreadyExists)
            {
                this.crowningDate = TimeManager.Instance.CurrentDate;
                this.sovereignAlreadyExists = true;
            }
            else if (villager == null && this.sovereignAlreadyExists)
            {
                TimeSpan timeSpan = TimeManager.Instance.CurrentDate.Subtract(this.crowningDate);

                // TimeSpan.Days truncates: a reign of 9 days and 20 hours counts as 9 days.
                this.isValid = timeSpan.Days.GenericComparison(this.targetedAmountOfDays, this.comparison);

                this.LinkedObjective.Owner.Log($"Achievement/Objective {this.LinkedObjective.Id}, a sovereign has been overthrown after {timeSpan.Days} days in power !");

                this.sovereignAlreadyExists = false;

                UpdateConditionProgress();
            }


        }

        public override void Deserialize(ISerializedData serializedData)
        {
            SovereigntyTimeConditionSerialized sovereigntyTimeCondition = serializedData as SovereigntyTimeConditionSerialized;

            this.IsConditionMet = sovereigntyTimeCondition.IsConditionMet;

            if (!this.IsConditionMet)
            {
                this.crowningDate = sovereigntyTimeCondition.CrowningDate;
                this.sovereignAlreadyExists = sovereigntyTimeCondition.SovereignAlreadyExists;
            }
        }

        public override ISerializedData Serialize()
        {
            return new SovereigntyTimeConditionSerialized
            {
                IsConditionMet = this.IsConditionMet,
                SovereignAlreadyExists = this.sovereignAlreadyExists,
                CrowningDate = this.crowningDate
            };
        }

        public class SovereigntyTimeConditionSerialized : ObjectiveConditionSerialized
        {
            public bool SovereignAlreadyExists { get; set; }
            public DateTime CrowningDate { get; set; }
        }
    }
}
