/*
 * Trigger that launches whenever a tutorial focus reports that it is focused. useSequenceFocus
 * chooses the focus: either the linked sequence's SequenceFocus or a custom focus. The listener
 * attaches to that focus's OnDetailedFocusChanged event. Init first initializes the custom focus
 * when it is used, then the base Init removes and re-adds the listener.
 */
namespace Kingdom.Run.Tutorial.SequenceTrigger {
    using System.Text;
    using Kingdom.Run.Tutorial.SequenceFocus;
    using UnityEngine;

    public class TutorialSequenceFocusTrigger : TutorialSequenceTrigger {
        /// <summary>
        /// If true, use the focus linked to the linked tutorial, if false useCustomFocus
        /// </summary>
        [SerializeField]
        private bool useSequenceFocus = true;

        /// <summary>
        /// Only used if not using the tutorial focus.
        /// Can be used to get a nice feedback or make to be ready for a next sequence.
        /// </summary>
        [SerializeField]
        private TutorialSequenceFocus customFocus;

        public TutorialSequenceFocus LinkedFocus {
            get {
                // Resolves the same focus that AddListener subscribes to. Returns null if the
                // sequence or its focus is missing.
                if (!this.useSequenceFocus) {
                    return this.customFocus;
                }
                return this.LinkedSequence?.SequenceFocus;
            }
        }

        public override string TriggerInfoText {
            get {
                StringBuilder triggerText = new StringBuilder();
                if (this.useSequenceFocus) {
                    triggerText.Append($"The <b>focus linked</b> to the <b>sequence</b> is currently focused.");
                } else {
                    triggerText.Append($"The <b>customFocus</b> is currently focused.");
                }
                return triggerText.ToString();
            }
        }       

        public override void AddListener() {
            if (this.useSequenceFocus) {
                if (this.LinkedSequence != null && this.LinkedSequence.SequenceFocus != null) {
                    // Subscribing is skipped if the sequence or its focus is missing, so the
                    // trigger never fires in that case.
                    this.LinkedSequence.SequenceFocus.OnDetailedFocusChanged += CheckSequenceFocusChanged;
                }
            } else {
                if (this.customFocus != null) {
                    this.customFocus.OnDetailedFocusChanged += CheckSequenceFocusChanged;
                }
            }
        }

        public override void Init() {
            if (!this.useSequenceFocus) {
                // The custom focus is set up before base Init re-attaches listeners. customFocus
                // must be assigned whenever useSequenceFocus is false.
                this.customFocus.Init();
            }
            base.Init();
        }

        public override void RemoveListener() {
            if (this.useSequenceFocus) {
                if (this.LinkedSequence != null && this.LinkedSequence.SequenceFocus != null) {
                    this.LinkedSequence.SequenceFocus.OnDetailedFocusChanged -= CheckSequenceFocusChanged;
                }
            } else {
                if (this.customFocus != null) {
                    this.customFocus.OnDetailedFocusChanged -= CheckSequenceFocusChanged;
                }
            }
        }

        protected virtual void CheckSequenceFocusChanged(bool currentlyFocused) {
            // Every true notification launches, including repeated ones while still focused. False
            // is ignored.
            if (currentlyFocused) {
                this.LaunchTrigger();
            }
        }
    }
}
