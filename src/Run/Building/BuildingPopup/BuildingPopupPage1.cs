/*
 * Shows the default first page of the building popup: the worker slots panel and, for buildings
 * with ambiance, the ambiance display. Refresh receives the building on each call instead of
 * keeping it.
 */
using UnityEngine;
using UnityEngine.UI;

using Kingdom.Run.Villager.FilterBar;
using Kingdom.Run.Misc;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using TPLib;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupPage1 : MonoBehaviour
    {
        [SerializeField]
        private BuildingPopupSlotsPanel slotsPanel;
        [SerializeField]
        private BuildingAmbianceDisplay buildingAmbianceDisplay;

        public void Hide()
        {
            slotsPanel.Hide();
        }

        public void Show()
        {
            slotsPanel.Show();
        }

        public void Refresh(Building building)
        {
            // Ambiance is shown only for buildings that have one; otherwise the display, if
            // assigned, is hidden.
            if (building.BuildingAmbiance != null)
            {
                buildingAmbianceDisplay.gameObject.SetActive(true);
                buildingAmbianceDisplay.ChangeBuilding(building);
                buildingAmbianceDisplay.Refresh();
            }
            else if (buildingAmbianceDisplay != null)
            {
                buildingAmbianceDisplay.gameObject.SetActive(false);
            }

            slotsPanel.Refresh(building);
        }
    }
}
