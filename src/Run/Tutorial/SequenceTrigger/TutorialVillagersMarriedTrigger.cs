/*
 * Trigger that launches on every marriage event from MarriedCouple, with no entry data and no
 * check on which villagers married.
 */
namespace Kingdom.Run.Tutorial.SequenceTrigger {
    using Kingdom.Run.Couple;
    using Kingdom.Run.Villager;

    public class TutorialVillagersMarriedTrigger : TutorialSequenceTrigger {
        public override string TriggerInfoText => $"A couple has been married.";

        public override void AddListener() {
            // A static event, so it fires for any couple, not just one instance.
            MarriedCouple.OnVillagersMarried += CheckVillagersMarried;
        }

        public override void RemoveListener() {
            MarriedCouple.OnVillagersMarried -= CheckVillagersMarried;
        }

        protected virtual void CheckVillagersMarried(Villager firstVillager, Villager secondVillager) {
            this.LaunchTrigger();
        }
    }

}
