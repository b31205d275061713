/*
 * Decides when every targeted building is a noble building that is producing at the same moment.
 * Init looks up each targeted id and registers the noble buildings that are already producing.
 * After that, the production started and stopped events register or unregister targeted buildings
 * as they change. The condition is met only when the number of registered buildings equals the
 * number of targeted ids, so one stopped building holds it back.
 */
using Framework.Save;
using Kingdom.Run.Building;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// It's using BuildingCondition for the targeted buildings but EVERY targeted buildings should match to complete the condition but the amount should ALSO match
    /// </summary>
    public class AllNobleProductionWorkingCondition : BuildingCondition, ISerializable
    {
        public override void Init()
        {
            base.Init();

            Building.Building buildingToCheck;
            foreach (string id in TargetedBuildingsIds)
            {
                buildingToCheck = TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(id);
                // Ids that resolve to no building, or to a building that is not a NobleBuilding,
                // are skipped here but still count in TargetedBuildingsIds.
                if (buildingToCheck == null)
                { continue; }
                
                NobleBuilding nobleBuilding = buildingToCheck as NobleBuilding;
                if (nobleBuilding == null)
                { continue; }

                if (nobleBuilding.IsProducing)
                {
                    RegisterBuilding(nobleBuilding.Id);
                    UpdateConditionProgress();
                }
            }
        }

        /// <summary>
        /// Compares counts, not identities. For example, with 3 targeted ids and 2 producing
        /// buildings registered, 2 != 3 and the condition stays unmet.
        /// </summary>
        protected override bool CheckConditionMet()
        {
            return BuildingsMatchingConditions.Count == TargetedBuildingsIds.Count;
        }

        protected override void RegisterEvents()
        {
            NobleBuilding.OnNobleProductionStarted += NobleBuildingProductionStarted;
            NobleBuilding.OnNobleProductionStopped += NobleBuildingProductionStopped;
        }

        protected override void UnregisterEvents()
        {
            NobleBuilding.OnNobleProductionStarted -= NobleBuildingProductionStarted;
            NobleBuilding.OnNobleProductionStopped -= NobleBuildingProductionStopped;
        }

        private void NobleBuildingProductionStopped(NobleBuilding nobleBuilding)
        {
            // Once the condition is met, stopping production no longer unregisters anything, so
            // completion is never lost.
            if (IsConditionMet)
            { return; }

            if (IsBuildingTargeted(nobleBuilding))
            {
                UnregisterBuilding(nobleBuilding.Id);
            }
        }

        private void NobleBuildingProductionStarted(NobleBuilding nobleBuilding)
        {
            // Once the condition is met, later production starts are ignored.
            if (IsConditionMet)
            { return; }
            
            if (IsBuildingTargeted(nobleBuilding))
            {
                RegisterBuilding(nobleBuilding.Id);
                UpdateConditionProgress();
            }
        }
    }
}
