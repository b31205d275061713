/*
 * Launches when the construction popup switches to a building whose Id equals the configured
 * building's Id. Nothing happens while no building is configured, or when the popup reports a null
 * building.
 */
using Kingdom.Run.Building.Construction.ConstructionPopup;
using UnityEngine;

namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialConstructionPopupBuildingChangedTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText => "The building <b>" + this.targetedBuilding?.Id + "</b> has been <b>selected</b>";

        [SerializeField] private Building.Building targetedBuilding;

        public override void AddListener()
        {
            ConstructionPopup.OnBuildingChanged += CheckBuildingChanged;
        }

        public override void RemoveListener()
        {
            ConstructionPopup.OnBuildingChanged -= CheckBuildingChanged;
        }

        protected virtual void CheckBuildingChanged(Building.Building newBuilding)
        {
            if (this.targetedBuilding == null)
            {
                return;
            }
            // Compared by Id rather than by reference, so a different object sharing the Id still
            // matches.
            if (newBuilding != null
                && newBuilding.Id == this.targetedBuilding.Id)
            {
                LaunchTrigger();
            }
        }
    }
}
