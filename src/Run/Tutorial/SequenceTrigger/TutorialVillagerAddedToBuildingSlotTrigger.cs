/*
 * Trigger that launches when a villager is added to a slot of one of the configured buildings, and
 * passes that building on as TutorialBuildingData. It listens to BuildingSlot's static
 * OnVillagerAddedToBuildingSlot event. That event reports additions in every building, so the
 * trigger filters by building id.
 */
namespace Kingdom.Run.Tutorial.SequenceTrigger {
    using System.Text;
    using Kingdom.Run.Building;
    using Kingdom.Run.Tutorial.EntryData;
    using Kingdom.Run.Villager;
    using UnityEngine;

    public class TutorialVillagerAddedToBuildingSlotTrigger : TutorialSequenceTrigger {
        [SerializeField]
        private Building[] buildings;

        public override string TriggerInfoText => this.GetBuildingsInfoText();

        public override void AddListener() {
            // A static event, so a single subscription covers every slot.
            BuildingSlot.OnVillagerAddedToBuildingSlot += CheckVillagerAdded;
        }

        public override void RemoveListener() {
            BuildingSlot.OnVillagerAddedToBuildingSlot -= CheckVillagerAdded;
        }

        protected virtual void CheckVillagerAdded(BuildingSlot slot, Villager villager) {
            // A null list logs a warning and never launches. An empty list also never matches.
            if (this.buildings == null) {
                TutorialManager.Instance.LogWarning("Missing building reference in trigger TutorialVillagerAddedToBuildingSlotTrigger");
                return;
            }
            // A null villager is ignored. For example, with buildings A and B configured, an
            // addition to C is dropped.
            if (villager != null && this.IsCorrectBuilding(slot.Building.Id)) {
                // Hands the slot's building to OnTriggered listeners as entry data.
                this.LaunchTrigger(new TutorialBuildingData() {
                    LinkedBuilding = slot.Building
                });
            }
        }

        private string GetBuildingsInfoText() {
            if (this.buildings == null || this.buildings.Length == 0) {
                return $"/!\\ Please select at least <b><color=#FFFF00>one building</color></b> ! /!\\";
            }
            StringBuilder buildingsText = new StringBuilder("[Dynamic data: <b>Building</b>] A villager has been added to any of the following buildings: ");
            string separator = ", ";
            for (int i = 0; i < this.buildings.Length; i++) {
                buildingsText.Append($"<b>{this.buildings[i]?.Id}</b>" + separator);
            }
            // remove last coma
            buildingsText.Remove(buildingsText.Length - separator.Length, separator.Length);
            return buildingsText.ToString();
        }

        private bool IsCorrectBuilding(string buildingId) {
            if (this.buildings != null) {
                for (int i = 0; i < this.buildings.Length; i++) {
                    // Ids are compared by string equality against each configured building.
                    if (this.buildings[i].Id == buildingId) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
