/*
 * Requires a given slot of a building to be still locked, checked against the live building that
 * TownManager holds under the configured building's Id. EventConditions.Init clones it through
 * CreateInstance and Copy, and IsConditionMet evaluates it on each call with no cached state.
 */
namespace Kingdom.Run.TownEvent.EventCondition
{
    using Kingdom.Run.Building;
    using Kingdom.Run.Town;
    using TPLib;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;

    [System.Serializable]
    public class BuildingSlotLockedEventCondition : EventCondition
    {
        [SerializeField]
        private Building targetBuilding;

        /// <summary>
        /// Zero-based index into the live building's BuildingSlots; the Range attribute only bounds
        /// the inspector value to 0–30.
        /// </summary>
        [SerializeField]
        [Range(0, 30)]
        private int targetSlotIndex;

        /// <summary>
        /// True when a building is set and either it has no template slots or the index falls
        /// outside them, e.g. three RefBuildingSlots and index 3.
        /// </summary>
        private bool ShowIndexError => targetBuilding != null && (targetBuilding.RefBuildingSlots == null || targetSlotIndex >= targetBuilding.RefBuildingSlots.Length);

        public override void Copy(EventCondition conditionToCopy)
        {
            var copyInstance = conditionToCopy as BuildingSlotLockedEventCondition;
            this.targetBuilding = copyInstance.targetBuilding;
            this.targetSlotIndex = copyInstance.targetSlotIndex;
        }

        public override EventCondition CreateInstance()
        {
            return new BuildingSlotLockedEventCondition();
        }

        public override void Init()
        {

        }

        public override bool IsConditionMet()
        {
            var building = TownManager.Instance.BuildingOwner.GetBuildingById(this.targetBuilding.Id);

            // The && chain short-circuits, so the slot array is indexed only after the building is
            // built, has slots and has a length above the index; an unbuilt building counts as not
            // met.
            bool isConditionMet = building.IsBuilt && building.HasSlots() && building.BuildingSlots.Length > this.targetSlotIndex && building.BuildingSlots[this.targetSlotIndex].IsLocked;

            if (!isConditionMet)
            {
                TownManager.Instance.EventOwner.Log($"BuildingSlotLockedEventCondition is not met because the slot {this.targetSlotIndex} of the building {building.Id} is already unlocked.", CLogLevel.Important);
            }

            return isConditionMet;
        }
    }
}
