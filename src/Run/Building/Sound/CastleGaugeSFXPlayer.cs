/*
 * Lets the inherited gauge sounds play only while the castle popup is open.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingPopup;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.Sound
{
    public class CastleGaugeSFXPlayer : Application.Generic.Sound.GaugeSFXPlayer
    {
        [SerializeField]
        int castlePopupPageIndex = default;

        protected override bool CanBePlayed => TPSingleton<UILinker>.Instance.CastlePopup.IsOpened;
    }
}
