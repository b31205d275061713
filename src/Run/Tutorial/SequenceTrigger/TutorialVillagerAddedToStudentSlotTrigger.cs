/*
 * Trigger that launches when a villager is mentored in a student slot, and passes that slot's
 * building to listeners as entry data.
 */
namespace Kingdom.Run.Tutorial.SequenceTrigger {
    using Kingdom.Run.Building;
    using Kingdom.Run.Building.Mentoring;
    using Kingdom.Run.Tutorial.EntryData;
    using Kingdom.Run.Villager;

    public class TutorialVillagerAddedToStudentSlotTrigger : TutorialSequenceTrigger {
        public override string TriggerInfoText => $"[Dynamic data: <b>Building</b>] Villager added to a <b>student slot</b> which isn't also an <b>heir slot</b>";

        public override void AddListener() {
            // A static event, so mentoring in any student slot reaches this handler.
            StudentSlot.OnVillagerMentored += CheckVillagerMentored;
        }

        public override void RemoveListener() {
            StudentSlot.OnVillagerMentored -= CheckVillagerMentored;
        }

        protected virtual void CheckVillagerMentored(Villager villager) {
            // Skips null villagers, villagers without a slot, and slots of type HeirSlot.
            if (villager != null && villager.BuildingSlot != null && !(villager.BuildingSlot is HeirSlot)) {
                this.LaunchTrigger(new TutorialBuildingData() {
                    LinkedBuilding = villager.BuildingSlot.Building
                });
            }
        }
    }
}
