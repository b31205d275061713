/*
 * Trigger that launches only when the linked focus is focused and every configured condition is
 * met. It records the latest focus state from focus events. It re-evaluates all conditions
 * whenever one reports a change or when focus becomes true. With no conditions, the check uses
 * areConditionsMet as Init left it, which is false, so that path does not launch.
 */
namespace Kingdom.Run.Tutorial.SequenceTrigger {

    using System;
    using System.Text;
    using UnityEngine;

    public class TutorialSequenceFocusAndConditionsTrigger : TutorialSequenceFocusTrigger {
        [SerializeField]
        [Tooltip("These conditions trigger a check when their requirement are met.")]
        private TutorialCondition.TutorialConditionWithListener[] conditions;

        private bool isFocused;
        /// <summary>
        /// Result of the last full pass over the conditions. Init sets it to false.
        /// </summary>
        private bool areConditionsMet;

        public override string TriggerInfoText {
            get {
                StringBuilder triggerText = new StringBuilder(base.TriggerInfoText);
                triggerText.Append(" Additional conditions are met.");
                return triggerText.ToString();
            }
        }

        public override void AddListener() {
            base.AddListener();
            if (this.conditions == null || this.conditions.Length == 0) return;
            for (int i = 0; i < this.conditions.Length; i++) {
                this.conditions[i].AddListener();
                // A new delegate is created on each subscribe. Removing an equal delegate still
                // unsubscribes, because delegates compare by target and method.
                this.conditions[i].OnConditionMetChanged += new Action<bool>(this.CheckOnConditionMetChanged);
            }
        }

        public override void Init() {
            base.Init();
            // Seeds the focus state, so a focus that was already true before Init counts without a
            // new event.
            this.isFocused = this.LinkedFocus.CurrentlyFocused;
            this.areConditionsMet = false;
        }

        public override void RemoveListener() {
            base.RemoveListener();
            if (this.conditions == null || this.conditions.Length == 0) return;
            for (int i = 0; i < this.conditions.Length; i++) {
                this.conditions[i].RemoveListener();
                this.conditions[i].OnConditionMetChanged -= new Action<bool>(this.CheckOnConditionMetChanged);
            }
        }

        protected void CheckOnConditionMetChanged(bool conditionMet) {
            this.ComputeConditions();
        }

        protected void ComputeConditions() {
            if (this.conditions == null || this.conditions.Length == 0) {
                this.CheckFocusAndConditions();
                return;
            }
            // Assumed true and cleared at the first condition that fails. For example, with three
            // conditions and the second unmet, the third is never checked.
            this.areConditionsMet = true;
            for (int i = 0; i < this.conditions.Length; i++) {
                if (!this.conditions[i].IsConditionMet()) {
                    this.areConditionsMet = false;
                    break;
                }
            }
            // Only a full pass launches. When a condition fails, the trigger waits for the next
            // change.
            if (this.areConditionsMet) {
                this.CheckFocusAndConditions();
            }
        }

        protected override void CheckSequenceFocusChanged(bool currentlyFocused) {
            this.isFocused = currentlyFocused;
            // Losing focus only records false. Gaining focus re-checks the conditions, so
            // conditions met earlier launch on refocus.
            if (isFocused) {
                this.ComputeConditions();
            }
        }

        protected void CheckFocusAndConditions() {
            if (this.isFocused && this.areConditionsMet) {
                this.LaunchTrigger();
            }
        }
    }
}
