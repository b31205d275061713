/*
 * Ties the condition to a float data tracker by subscribing UpdateConditionProgress to the
 * tracker's value changes, so every change re-checks whether the current value has reached the
 * configured threshold. It also exposes current and maximum progress values for display and
 * formats its description with the threshold.
 */
using Framework.Save;
using Kingdom.Run.TrackedData.DataTracker;
using Newtonsoft.Json;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks if the data in <see cref="DataTracker"/> exceeds the value also provided in parameters.
    /// </summary>
    public class ReachTrackedDataCondition : ObjectiveCondition, ISerializable
    {
        [SerializeField]
        private FloatDataTracker dataTracker = default;
        [SerializeField]
        private float valueToReach = default;

        /// <summary>
        /// Editor-facing text that falls back to a prompt when no tracker is assigned.
        /// </summary>
        public string DataTrackerEditorOnlyDescription => this.dataTracker != null ? this.dataTracker.EditorOnlyDescription : "You must selected a data tracker";

        public override bool HasProgressValue => true;
        /// <summary>
        /// Reports 0 when no tracker is assigned, so progress reads 0 out of valueToReach.
        /// </summary>
        public override float ProgressCurrentValue => this.dataTracker != null ? this.dataTracker.CurrentValue : default;
        public override float ProgressMaxValue => this.valueToReach;
        public FloatDataTracker DataTracker => this.dataTracker;
        public float ValueToReach => this.valueToReach;

        public override string GetLocalizedDescription()
        {
            return Localizer.Format(this.DescriptionLocaKey, this.valueToReach);
        }

        protected override bool CheckConditionMet()
        {
            // Met at or above the threshold: with valueToReach 50, a current value of 50 passes
            // and 49.9 does not.
            return this.dataTracker.CurrentValue >= this.valueToReach;
        }

        protected override void RegisterEvents()
        {
            if (this.dataTracker != null)
                this.dataTracker.SubscribeOnValueChanged(UpdateConditionProgress);
        }

        protected override void UnregisterEvents()
        {
            if (this.dataTracker != null)
                this.dataTracker.UnsubscribeOnValueChanged(UpdateConditionProgress);
        }
    }
}
