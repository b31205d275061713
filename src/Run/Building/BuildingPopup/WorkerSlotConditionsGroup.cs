/*
 * Fills a fixed pool of condition displays with the production conditions of the shown worker
 * slot. ChangeBuildingSlot hands the slot to every display, passing null for slots that are not
 * worker slots. Refresh walks the building's conditions, gives each resource or random resource
 * condition the next free display, and stops once the pool runs out. It then sets the layout
 * padding, toggles the empty-condition image and deactivates every display left unused.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using Run.Building.BuildingProduction;
    using Framework;
    using Run.Town;
    using UnityEngine;
    using UnityEngine.UI;

    public class WorkerSlotConditionsGroup : MonoBehaviour {
        [SerializeField] GridLayoutGroup displaysLayoutGroup;
        [SerializeField] int layoutGroupSoloTopPadding;
        [SerializeField] int layoutGroupSeveralTopPadding = 30;
        [SerializeField] WorkerSlotConditionDisplay[] conditionDisplays;
        [SerializeField] Image emptyConditionImage;

        public BuildingSlot BuildingSlot { get; private set; }

        // Public
        public void ChangeBuildingSlot(BuildingSlot newBuildingSlot) {
            if(newBuildingSlot == BuildingSlot) {
                return;
            }

            for(int currentDisplay = 0; currentDisplay < conditionDisplays.Length; currentDisplay++) {
                // Every display receives the slot, including ones Refresh will later hide, so
                // their subscriptions follow the shown slot.
                conditionDisplays[currentDisplay].ChangeWorkerSlot(newBuildingSlot as WorkerSlot);
            }

            BuildingSlot = newBuildingSlot;
        }

        public void Refresh() {
            bool exceededCondition = false;

            int currentConditionDisplay = 0;

            WorkerSlot currentWorkerSlot = BuildingSlot as WorkerSlot;
            // Conditions are drawn only for an unlocked worker slot with a seated villager;
            // otherwise every display is hidden.
            bool canDrawSomething = currentWorkerSlot != null && currentWorkerSlot.Villager != null && !currentWorkerSlot.IsLocked;
            if(canDrawSomething &&currentWorkerSlot.Building.BuildingEffects.HasConditions) {
                for(int i = 0; i < currentWorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.Conditions.Length; i++) {
                  
                    // The check runs before filling a display, so conditions beyond the pool size
                    // are dropped without being shown.
                    if(currentConditionDisplay >= conditionDisplays.Length) {
                        exceededCondition = true;
                        break;
                    }

                    ResourceProductionCondition resourceProductionCondition = currentWorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.Conditions[i] as ResourceProductionCondition;
                    // Only resource-based conditions take a display; other condition types leave
                    // the display index unchanged.
                    if(resourceProductionCondition != null) {
                        conditionDisplays[currentConditionDisplay].gameObject.SetActive(true);
                        // The display is activated and given its cost before Refresh, so Refresh
                        // reads the new resource.
                        conditionDisplays[currentConditionDisplay].ChangeResourceCost((resourceProductionCondition as ResourceProductionCondition).ResourceCost);
                        conditionDisplays[currentConditionDisplay].Refresh();
                        currentConditionDisplay++;
                    }

                    RandomResourceProductionCondition randomResourceProductionCondition = currentWorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.Conditions[i] as RandomResourceProductionCondition;
                    if(randomResourceProductionCondition != null) {
                        conditionDisplays[currentConditionDisplay].gameObject.SetActive(true);
                        conditionDisplays[currentConditionDisplay].ChangeResourceCost((randomResourceProductionCondition as RandomResourceProductionCondition).ResourceCost);
                        conditionDisplays[currentConditionDisplay].Refresh();
                        currentConditionDisplay++;
                    }




                    if(exceededCondition) break;
                }
            }
            
            // For example, two or more shown displays use the several-row top padding, while zero
            // or one use the solo padding.
            displaysLayoutGroup.padding.top = currentConditionDisplay > 1 ? layoutGroupSeveralTopPadding : layoutGroupSoloTopPadding;

            // The empty image marks a drawable slot whose building shows no resource condition; it
            // stays off for locked or empty slots.
            emptyConditionImage.enabled = canDrawSomething && currentConditionDisplay == 0;

            // Turn off the rest of the nodes
            for(; currentConditionDisplay < conditionDisplays.Length; currentConditionDisplay++) {
                // Starts at the first unused index, hiding displays that were filled for a
                // previous slot with more conditions.
                conditionDisplays[currentConditionDisplay].gameObject.SetActive(false);
            }
        }
    }
}
