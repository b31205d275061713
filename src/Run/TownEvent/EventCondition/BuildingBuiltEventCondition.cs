/*
 * Checks whether a building's live built state matches a configured target, so an event can
 * require a building to be built or, with isBuilt cleared, not built yet. EventConditions.Init
 * clones it through CreateInstance and then Copy. IsConditionMet reads the town's current building
 * on each call.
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
    public class BuildingBuiltEventCondition : EventCondition
    {
        /// <summary>
        /// Design-time building reference; only its Id is used, to find the live building that
        /// TownManager holds.
        /// </summary>
        [SerializeField]
        private Building targetBuilding;

        [SerializeField]
        private bool isBuilt = true;

        public override void Copy(EventCondition conditionToCopy)
        {
            var copyInstance = conditionToCopy as BuildingBuiltEventCondition;
            this.targetBuilding = copyInstance.targetBuilding;
            this.isBuilt = copyInstance.isBuilt;
        }

        public override EventCondition CreateInstance()
        {
            return new BuildingBuiltEventCondition();
        }

        public override void Init()
        {

        }

        public override bool IsConditionMet()
        {
            // Example: with isBuilt false and the building not yet built, the test is false ==
            // false, so the condition is met.
            bool isConditionMet = this.isBuilt == TownManager.Instance.BuildingOwner.GetBuildingById(this.targetBuilding.Id).IsBuilt;
            if (!isConditionMet)
            {
                TownManager.Instance.EventOwner.Log($"BuildingBuiltEventCondition is not met because the building {this.targetBuilding.Id} does not have the right built state.", CLogLevel.Important);
            }

            return isConditionMet;
        }
    }
}
