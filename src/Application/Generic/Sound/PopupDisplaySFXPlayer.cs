/*
 * Plays open and close sounds for the Popup on the same object and sets a named FMOD global
 * parameter to one of two labels. Start hooks TriggerOpenSFX to OnPopupOpened and TriggerCloseSFX
 * to OnPopupStartClosing, so the close sound starts when closing begins rather than when it ends.
 * An optional ambiance emitter starts on open when CanPlayAmbianceSFX allows it and stops on
 * close.
 */
using FMODUnity;
using Kingdom.Application.Generic.Popup;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound {
  [RequireComponent(typeof(Popup.Popup))]
  public class PopupDisplaySFXPlayer : SerializedMonoBehaviour {
    [SerializeField] private StudioEventEmitter openEmitter;
    [SerializeField] private StudioEventEmitter closeEmitter;
    [SerializeField] private StudioEventEmitter ambianceEmitter;

    /// <summary>
    /// Parameter names the global parameter; Activated and Deactivated are the labels set on open
    /// and close.
    /// </summary>
    [SerializeField]
    [ParamRef]
    private string Parameter;

    [SerializeField] private string Activated;
    [SerializeField] private string Deactivated;

    protected virtual bool CanPlayAmbianceSFX {
      get { return true; }
    }

    protected StudioEventEmitter AmbianceEmitter => this.ambianceEmitter;

    protected StudioEventEmitter CloseEmitter => this.closeEmitter;

    protected Popup.Popup LinkedPopup { get; private set; }

    protected StudioEventEmitter OpenEmitter => this.openEmitter;

    /// <summary>
    /// Function to trigger the close SFX
    /// </summary>
    protected virtual void TriggerCloseSFX() {
      if (this.closeEmitter != null) {
        SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: this.closeEmitter);
      }

      if (this.ambianceEmitter != null) {
        SoundManager.Instance.UISFXPlayer.StopUISFX(uiSFXEmitter: this.ambianceEmitter);
      }

      // The label is set whether or not any emitter is assigned.
      RuntimeManager.StudioSystem.setParameterByNameWithLabel(this.Parameter, this.Deactivated);
    }

    /// <summary>
    /// Function to trigger the open SFX
    /// </summary>
    protected virtual void TriggerOpenSFX() {
      if (this.openEmitter != null) {
        SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: this.openEmitter);
      }

      // Close stops the ambiance without checking CanPlayAmbianceSFX, so a subclass that blocks it
      // still gets a stop call.
      if (this.ambianceEmitter != null && this.CanPlayAmbianceSFX) {
        SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: this.ambianceEmitter);
      }

      RuntimeManager.StudioSystem.setParameterByNameWithLabel(this.Parameter, this.Activated);
    }

    protected virtual void Start() {
      this.LinkedPopup = this.GetComponent<Popup.Popup>();

      this.LinkedPopup.OnPopupOpened += this.TriggerOpenSFX;
      this.LinkedPopup.OnPopupStartClosing += this.TriggerCloseSFX;
    }
  }
}
