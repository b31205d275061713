/*
 * Plays a completion sound when the gauge display on the same object raises its completed event.
 * The sound plays only if the emitter is assigned and the subclass's CanBePlayed allows it. Start
 * subscribes to the event and OnDestroy unsubscribes.
 */
using FMODUnity;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound {
  [RequireComponent(typeof(IGaugeDisplay))]
  public abstract class GaugeSFXPlayer : MonoBehaviour {
    [SerializeField] private StudioEventEmitter gaugeCompletedEmitter;

    // Gauge display component
    private IGaugeDisplay gaugeDisplay;

    protected abstract bool CanBePlayed { get; }

    /// <summary>
    /// The null check covers an object destroyed before Start ran, when gaugeDisplay was never set.
    /// </summary>
    protected virtual void OnDestroy() {
      if (this.gaugeDisplay != null) {
        this.gaugeDisplay.OnGaugeCompleted -= this.PlayGaugeCompletedSFX;
      }
    }


    /// <summary>
    /// Play gauge SFX. Should be called if the gauge is complete.
    /// </summary>
    protected virtual void PlayGaugeCompletedSFX() {
      if (this.gaugeCompletedEmitter != null && this.CanBePlayed) {
        SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: this.gaugeCompletedEmitter);
      }
    }

    protected virtual void Start() {
      this.gaugeDisplay = this.GetComponent<IGaugeDisplay>();
      this.gaugeDisplay.OnGaugeCompleted += this.PlayGaugeCompletedSFX;
    }
  }
}
