namespace Kingdom.Run.Tutorial.SequenceTrigger {

    using Kingdom.Run.Tutorial.EntryData;
    using System;
    using System.Collections;
    using Kingdom.Run.Town;
    using UnityEngine;

    /// <summary>
    /// A trigger should notify the <see cref="TutorialSequence"/> that is linked to it 
    /// through an event.
    /// </summary>
    public abstract class TutorialSequenceTrigger {
        public event Action<TutorialEntryData> OnTriggered = delegate { };

        /// <summary>
        /// Call this method when implementing a new trigger
        /// </summary>
        protected virtual void LaunchTrigger(TutorialEntryData newTriggerData = null) {
            // Stored before any delay so WaitForDelay sends the same data; a later launch inside
            // the delay overwrites it for both pending invocations.
            this.triggerData = newTriggerData;
            if (!this.addDelay) {
                this.OnTriggered?.Invoke(this.triggerData);
                return;
            }
            // The coroutine runs on the TutorialManager instance, so it stops if that object is
            // disabled or destroyed.
            TutorialManager.Instance.StartCoroutine(this.WaitForDelay());
        }

        protected IEnumerator WaitForDelay() {
            // delayAmount is in seconds, as scaled game time; 0.5 waits half a second.
            yield return new WaitForSeconds(this.delayAmount);
            this.OnTriggered?.Invoke(this.triggerData);
        }

        public TutorialSequence LinkedSequence { get; set; }

        /// <summary>
        /// The text displayed in the editor to summarize the behaviour of this trigger
        /// </summary>
        public abstract string TriggerInfoText { get; }

        [SerializeField]
        private float delayAmount = .5f;

        [SerializeField]
        private bool addDelay;

        private TutorialEntryData triggerData;

        public abstract void AddListener();

        /// <summary>
        /// Removing before adding keeps repeated Init calls from subscribing the handlers twice.
        /// </summary>
        public virtual void Init() {
            this.triggerData = null;
            this.RemoveListener();
            this.AddListener();
        }

        public abstract void RemoveListener();
    }
}
