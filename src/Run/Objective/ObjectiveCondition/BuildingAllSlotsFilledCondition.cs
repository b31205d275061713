/*
 * Tracks buildings whose slots are all occupied by villagers, in one of two modes picked by
 * targetANbOfBuildings. With the flag set, every building counts, and the condition is met once
 * the number of filled buildings reaches buildingsTargetedNb, which also drives the progress bar.
 * Without it, every building in the inherited target set must be filled. Slot add and remove
 * events both go to CheckBuildingSlotVillagerChanged, which re-checks only the affected building
 * and adds its id to the matching set or removes it before progress is recomputed. Subclasses can
 * change what filled means by overriding IsBuildingFilled.
 */
using Framework.Save;
using Kingdom.Run.Building;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public class BuildingAllSlotsFilledCondition : BuildingCondition, ISerializable
    {
        /// <summary>
        /// When true, the goal is a count over all buildings, and the three CanSelect properties
        /// return the opposite value, so target selection is switched off in this mode.
        /// </summary>
        [SerializeField] private bool targetANbOfBuildings = true;
        [SerializeField] private int buildingsTargetedNb = 10;
        /// <summary>
        /// Loop cursor shared with IsBuildingFilled overrides; each scan resets it to zero before
        /// use.
        /// </summary>
        protected int buildingSlotIndex;

        public override bool CanSelectTargetedBuildings => !targetANbOfBuildings;

        public override bool CanSelectLegalBuildings => !targetANbOfBuildings;

        public override bool CanSelectIllicitBuildings => !targetANbOfBuildings;

        public override bool HasProgressValue => targetANbOfBuildings;

        public override float ProgressCurrentValue => BuildingsMatchingConditions.Count;

        public override float ProgressMaxValue => buildingsTargetedNb;

        /// <summary>
        /// One handler serves both additions and removals, so the building is re-checked in either
        /// direction; for example, removing a villager from a full building drops its id from the
        /// matching set.
        /// </summary>
        protected void CheckBuildingSlotVillagerChanged(BuildingSlot slot, Villager.Villager slotVillager)
        {
            // Once met, the condition stops reacting, so a later removal never lowers the count
            // again.
            if (IsConditionMet || !CanUpdateCondition)
                return;

            if (IsBuildingTargeted(slot.Building))
            {
                UpdateBuildingFilledState(slot.Building);
                UpdateConditionProgress();
            }
        }

        protected override bool CheckConditionMet()
        {
            // Example: with buildingsTargetedNb at 10, the tenth filled building meets the
            // condition.
            if (targetANbOfBuildings)
                return BuildingsMatchingConditions.Count >= buildingsTargetedNb;

            // Ids outside the targets never enter the matching set, because IsBuildingTargeted
            // filters them first, so this compares filled targets with all targets.
            return BuildingsMatchingConditions.Count >= TargetedBuildingsIds.Count;
        }

        protected override void RegisterEvents()
        {
            BuildingSlot.OnVillagerAddedToBuildingSlot += CheckBuildingSlotVillagerChanged;
            BuildingSlot.OnVillagerRemovedFromBuildingSlot += CheckBuildingSlotVillagerChanged;
        }

        protected override void UnregisterEvents()
        {
            BuildingSlot.OnVillagerAddedToBuildingSlot -= CheckBuildingSlotVillagerChanged;
            BuildingSlot.OnVillagerRemovedFromBuildingSlot -= CheckBuildingSlotVillagerChanged;
        }

        protected override bool IsBuildingTargeted(Building.Building building)
        {
            if (targetANbOfBuildings)
                return true;
            
            return base.IsBuildingTargeted(building);
        }

        /// <summary>
        /// Any locked or empty slot makes the building not filled; a building with zero slots
        /// counts as filled, since the loop never runs.
        /// </summary>
        protected virtual bool IsBuildingFilled(Building.Building building)
        {
            buildingSlotIndex = 0;
            while (buildingSlotIndex < building.BuildingSlots.Length)
            {
                if (building.BuildingSlots[buildingSlotIndex].IsLocked)
                    return false;

                if (building.BuildingSlots[buildingSlotIndex].Villager == null)
                    return false;

                buildingSlotIndex ++;
            }

            return true;
        }

        /// <summary>
        /// Keeps the matching set in step with the building's current state, so a building can
        /// leave the set and enter it again; Register and Unregister ignore repeats.
        /// </summary>
        protected void UpdateBuildingFilledState(Building.Building building)
        {
            if (IsBuildingFilled(building))
            {
                RegisterBuilding(building.Id);
            }
            else
            {
                UnregisterBuilding(building.Id);
            }
            
            UpdateConditionProgress();
        }
    }
}
