/*
 * Reports whether the building shown in the UI building popup has at least a configured number of
 * slots holding a villager. It listens for villagers being added to any building slot, then
 * re-evaluates and publishes the fresh result through CheckConditionChanged. Removing a villager
 * raises no re-evaluation here.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingPopup;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialBuildingPopupWorkerSlotFilledNbCondition : TutorialConditionWithListener
    {
        [Tooltip("Minimum number of worker slot that have a villager")]
        [SerializeField] private int minimumWorkerSlotFilledNb = 1;
        
        public override void AddListener()
        {
            BuildingSlot.OnVillagerAddedToBuildingSlot += CheckVillagerAdded;
        }

        public override bool IsConditionMet()
        {
            if (!TPSingleton<UILinker>.Exist())
            {
                return false;
            }

            BuildingPopup buildingPopup = TPSingleton<UILinker>.Instance.BuildingPopup;
            int workerSlotFilled = 0;
            // With no linked building the count stays 0, so only a minimum of 0 or less passes.
            if (buildingPopup.LinkedBuilding != null)
            {
                // Counts every slot holding a villager. For example, 3 slots with 2 filled gives
                // 2, which meets a minimum of 2.
                for (int i = 0; i < buildingPopup.LinkedBuilding.BuildingSlots.Length; i++)
                {
                    if (buildingPopup.LinkedBuilding.BuildingSlots[i].Villager != null)
                    {
                        workerSlotFilled++;
                    }
                }
            }
            if (minimumWorkerSlotFilledNb <= workerSlotFilled)
            {
                return true;
            }
            
            return false;
        }

        public override void RemoveListener()
        {
            BuildingSlot.OnVillagerAddedToBuildingSlot -= CheckVillagerAdded;
        }
        
        protected virtual void CheckVillagerAdded(BuildingSlot slot, Villager.Villager villager)
        {
            // Fires for slots of any building, not only the popup's, and always republishes the
            // current result.
            CheckConditionChanged();
        }
    }
}
