/*
 * Trigger that launches when a watched service becomes activated. The listener attaches to the
 * service instance found by id in TownManager's services owner. Each activation-state change
 * re-reads that instance and launches only if it is now activated.
 */
namespace Kingdom.Run.Tutorial.SequenceTrigger {
    using Kingdom.Run.Service;
    using Kingdom.Run.Town;
    using UnityEngine;

    /// <summary>
    /// A trigger that watches a service activation from <see cref="Kingdom.Run.Service.ServicesOwner"/> in <see cref="TownManager"/>.
    /// </summary>
    public class TutorialServiceActivationTrigger : TutorialSequenceTrigger {

        /// <summary>
        /// Service to watch
        /// </summary>
        [SerializeField]
        private Service service;

        public override string TriggerInfoText => $"The service <b>{this.service?.Id}</b> has been activated.";

        public override void AddListener() {
            if (TownManager.Exist()) {
                // The service asset's Id selects the runtime instance. An id with no instance
                // leaves the trigger without a listener.
                var serviceRef = TownManager.Instance.ServicesOwner.GetServiceById(this.service.Id);
                if (serviceRef != null) {
                    serviceRef.OnActivateStateChanged += this.CheckServiceActivated;
                }
            }
        }

        public override void RemoveListener() {
            // Unsubscribes only when the town and its services owner still exist, so a later
            // teardown does not throw here.
            if (TownManager.Exist() && TownManager.Instance.ServicesOwner != null) {
                var serviceRef = TownManager.Instance.ServicesOwner.GetServiceById(this.service.Id);  
                if (serviceRef != null) {
                    serviceRef.OnActivateStateChanged -= this.CheckServiceActivated;
                }
            }
        }

        protected virtual void CheckServiceActivated() {
            if (this.service == null) {
                TutorialManager.Instance.LogWarning("Missing service reference in trigger TutorialServiceActivationTrigger");
                return;
            }

            var serviceRef = TownManager.Instance.ServicesOwner.GetServiceById(this.service.Id);
            // Fires on activation only. A change to deactivated is ignored.
            if (serviceRef != null && serviceRef.Activated) {
                this.LaunchTrigger();
            }
        }
    }
}
