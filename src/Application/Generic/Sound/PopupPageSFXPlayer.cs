using FMODUnity;
using Kingdom.Application.Generic.Popup;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound {
  [RequireComponent(typeof(PopupPagesHandler))]
  public class PopupPageSFXPlayer : MonoBehaviour {
    [SerializeField] private StudioEventEmitter changePageEmitter;

    /// <summary>
    /// Reference to the component managing the different pages
    /// </summary>
    protected PopupPagesHandler PopupPagesSFXPlayer { get; private set; }

    /// <summary>
    /// Remove all references.
    /// </summary>
    protected virtual void OnDestroy() {
      // Unsubscribes from the page handler so no callback reaches a destroyed component.
      if (this.PopupPagesSFXPlayer != null) {
        this.PopupPagesSFXPlayer.OnPageChanged -= this.PlayPageSFX;
      }
    }

    /// <summary>
    /// Play change page SFX. Call it after changing the page.
    /// </summary>
    protected virtual void PlayPageSFX() {
      if (this.changePageEmitter != null) {
        SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: this.changePageEmitter);
      }
    }

    protected virtual void Start() {
      this.PopupPagesSFXPlayer = this.GetComponent<PopupPagesHandler>();

      // Fires after each page change; with no emitter assigned it does nothing.
      this.PopupPagesSFXPlayer.OnPageChanged += this.PlayPageSFX;
    }
  }
}
