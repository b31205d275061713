/*
 * Counts targeted buildings that are built, with progress shown as built targets over all targets.
 * Init seeds the matching set with targets that are already built. After that, the static built
 * event adds each newly built target and refreshes progress. Ids are only ever added, never
 * removed.
 */
using Framework.Save;
using Kingdom.Run.Building;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public class BuildingBuiltCondition : BuildingCondition, ISerializable
    {
        public override bool HasProgressValue => true;

        public override float ProgressCurrentValue => BuildingsMatchingConditions.Count;
        public override float ProgressMaxValue => TargetedBuildingsIds.Count;

        /// <summary>
        /// base.Init has to run first, because it clears both sets and fills TargetedBuildingsIds,
        /// which this loop walks; ids that the town cannot find are skipped.
        /// </summary>
        public override void Init()
        {
            base.Init();

            foreach (string buildingId in TargetedBuildingsIds)
            {
                Building.Building building = TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(buildingId);
                if (building != null && building.IsBuilt)
                    RegisterBuilding(buildingId);
            }
        }

        /// <summary>
        /// Ignored once met or while updates are not allowed; a repeated built event for the same
        /// building adds nothing, since the matching ids form a set.
        /// </summary>
        protected void BuildingBuiltTriggered(Building.Building buildingBuilt)
        {
            if (IsConditionMet || !CanUpdateCondition)
                return;

            if (IsBuildingTargeted(buildingBuilt))
            {
                RegisterBuilding(buildingBuilt.Id);   
                UpdateConditionProgress();
            }
        }

        protected override bool CheckConditionMet()
        {
            return BuildingsMatchingConditions.Count >= TargetedBuildingsIds.Count;
        }

        protected override void RegisterEvents()
        {
            Building.Building.OnBuildingBuilt += BuildingBuiltTriggered;
        }

        protected override void UnregisterEvents()
        {
            Building.Building.OnBuildingBuilt -= BuildingBuiltTriggered;
        }
    }
}
