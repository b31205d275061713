/*
 * Shows how many houses on the road are occupied out of the total, and shows or hides that counter
 * along with the road view. The count is recomputed whenever any house changes, through a static
 * event, and whenever a new house is bought. Visibility follows the scene loader's road-loaded
 * event, but only when a canvas group is assigned.
 */
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using System;
using System.Linq;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.House.Display
{
    public class HouseFullCount : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI houseCountText;

        [SerializeField]
        private CanvasGroup houseCountCanvasGroup;

        private void RefreshDisplay(bool show)
        {
            CanvasGroup canvasGroup = houseCountCanvasGroup;
            // This is a plain reference check, so an unassigned field skips the display change.
            if (!((object)canvasGroup == null))
            {
                canvasGroup.Display(show);
            }
        }

        private void RefreshCount()
        {
            // The text is left unchanged until the TownManager and its villager owner exist.
            if (TPSingleton<TownManager>.Exist() && (UnityEngine.Object)TPSingleton<TownManager>.Instance.VillagerOwner != (UnityEngine.Object)null)
            {
                // For example, with five houses of which three are not empty, the text becomes "3
                // / 5".
                houseCountText.text = $"{TPSingleton<TownManager>.Instance.Road.Houses.Count((House house) => !house.IsEmpty)} / {TPSingleton<TownManager>.Instance.Road.Houses.Count}";
            }
        }

        private void Start()
        {
            RefreshCount();
            RefreshDisplay(TPSingleton<SceneLoader>.Instance.IsRoadViewActive());
            // House.OnHouseChanged is static, so it is always unsubscribed in OnDestroy.
            House.OnHouseChanged += RefreshCount;
            TPSingleton<TownManager>.Instance.Road.OnNewHouseBought += RefreshCount;
            if ((UnityEngine.Object)houseCountCanvasGroup != (UnityEngine.Object)null)
            {
                // The road-loaded handler is only needed to toggle the canvas group, so it is
                // added only when one is assigned. OnDestroy checks the same condition before
                // removing it.
                TPSingleton<SceneLoader>.Instance.OnRoadLoaded += RefreshDisplay;
            }
        }

        private void OnDestroy()
        {
            House.OnHouseChanged -= RefreshCount;
            if ((UnityEngine.Object)houseCountCanvasGroup != (UnityEngine.Object)null && TPSingleton<SceneLoader>.Exist())
            {
                TPSingleton<SceneLoader>.Instance.OnRoadLoaded -= RefreshDisplay;
            }
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.Road.OnNewHouseBought -= RefreshCount;
            }
        }
    }
}
