/*
 * A building counts once at least amountOfSlots of its slots are both unlocked and occupied,
 * rather than needing every slot filled. Tracking, events and counting are inherited unchanged
 * from BuildingAllSlotsFilledCondition.
 */
using Kingdom.Run.Building;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public class BuildingSlotsFilledCondition : BuildingAllSlotsFilledCondition
    {
        [SerializeField] private int amountOfSlots;

        protected override bool IsBuildingFilled(Building.Building building)
        {
            int currentSlotFilledInBuilding = 0;
            
            buildingSlotIndex = 0;
            while (buildingSlotIndex < building.BuildingSlots.Length)
            {
                if(!building.BuildingSlots[buildingSlotIndex].IsLocked && !(building.BuildingSlots[buildingSlotIndex].Villager == null))
                    currentSlotFilledInBuilding ++;
                
                buildingSlotIndex ++;
            }
            
            // Example: with amountOfSlots at 2 and slots empty, filled, locked, filled, the count
            // is 2, so the building qualifies.
            return (currentSlotFilledInBuilding >= amountOfSlots);
        }
    }
}
