/*
 * Shows one resource icon for each resource-based production condition of a building, in condition
 * order. Icons fill the serialized display slots from the first one, and any unused slots are
 * hidden. An empty-state image appears when no icon is shown. ChangeBuilding only stores the
 * building, so Refresh must be called to update the view.
 */
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupConditionsGroup : MonoBehaviour
    {
        #region Properties
        public Building Building { get; private set; }
        #endregion

        [SerializeField]
        private ResourceIconDisplay[] displays;

        [SerializeField]
        private Image emptyConditionImage;

        #region Methods
        public void ChangeBuilding(Building newBuilding)
        {
            if (newBuilding == Building)
                return;

            Building = newBuilding;
        }

        public void Refresh()
        {
            if (Building == null)
                return;

            int index = 0;

            if (Building.BuildingEffects.HasConditions)
            {
                for (int i = 0; i < Building.BuildingEffects.ProductionsEffects.ProductionConditions.Conditions.Length; i++)
                {
                    // Conditions beyond the number of display slots are not shown.
                    if (index >= displays.Length) break;
                    if (Building.BuildingEffects.ProductionsEffects.ProductionConditions.Conditions[i] is ResourceProductionCondition condition)
                    {
                        displays[index].gameObject.SetActive(true);
                        displays[index].ChangeLinkedResource(condition.ResourceCost.BaseResource.Resource);
                        index++;
                    }
                }
            }

            // Example: 3 conditions, 2 of them resource conditions, and 4 slots. Slots 0 and 1 are
            // filled, slots 2 and 3 are hidden, and the empty image is off.
            emptyConditionImage.enabled = index == 0;

            for (; index < displays.Length; index++)
            {
                displays[index].gameObject.SetActive(false);
            }

        }
        #endregion
    }
}
