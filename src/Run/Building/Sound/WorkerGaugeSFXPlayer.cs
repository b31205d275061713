/*
 * Lets the inherited gauge sounds play only while the building popup is open on the page whose
 * index is set in buildingPopupPageIndex.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingPopup;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.Sound
{
    public class WorkerGaugeSFXPlayer : Application.Generic.Sound.GaugeSFXPlayer
    {
        [SerializeField]
        int buildingPopupPageIndex = default;

        protected override bool CanBePlayed => TPSingleton<UILinker>.Instance.BuildingPopup.IsOpened && TPSingleton<UILinker>.Instance.BuildingPopup.PagesHandler.CurrentPageIndex == buildingPopupPageIndex;
    }
}
