/*
 * Plays this ambiance while the road view is loaded and silences it while the house popup is open.
 * On road load it starts the sound and subscribes to the house popup's open and start-closing
 * events; on unload it stops the sound and removes those handlers.
 */
using JetBrains.Annotations;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound {
  public class RoadViewAmbientSfxPlayer : AmbientSfxPlayer {
    private void Start() { TPSingleton<SceneLoader>.Instance.OnRoadLoaded += this.RefreshOnRoadLoaded; }

    private void RefreshOnRoadLoaded(bool state) {
      if (state == true) {
        this.PlayUISFX();
        TPSingleton<UILinker>.Instance.HousePopup.OnPopupOpened += this.RefreshOnHousePopupOpened;
        TPSingleton<UILinker>.Instance.HousePopup.OnPopupStartClosing += this.RefreshOnHousePopupClosed;
      } else {
        this.StopUISFX();
        TPSingleton<UILinker>.Instance.HousePopup.OnPopupOpened -= this.RefreshOnHousePopupOpened;
        TPSingleton<UILinker>.Instance.HousePopup.OnPopupStartClosing -= this.RefreshOnHousePopupClosed;
      }
    }

    [UsedImplicitly]
    private void RefreshOnHousePopupClosed() { this.PlayUISFX(); }

    [UsedImplicitly]
    private void RefreshOnHousePopupOpened() { this.StopUISFX(); }
  }
}
