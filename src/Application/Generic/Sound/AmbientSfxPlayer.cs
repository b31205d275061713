using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound {
  /// <summary>
  /// Class that allow to manage the different ambiances for the game.
  /// </summary>
  public class AmbientSfxPlayer : SerializedMonoBehaviour {
    /// <summary>
    /// The single emitter that subclasses start and stop through the shared UI player.
    /// </summary>
    [SerializeField] private StudioEventEmitter ambianceEmitter;

    protected StudioEventEmitter AmbianceEmitter => this.ambianceEmitter;

    /// <summary>
    /// Play the UI sfx given The UI sfx probably needs to come from the current page. The UISFXPlayer can manage the
    /// sfx playing time. In order to avoid bugs, which means that the UI sfx needs to be played repeatedly. Place this
    /// bespoke method you need in child class.
    /// </summary>
    public virtual void PlayUISFX() {
      SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: this.AmbianceEmitter);
    }

    /// <summary>
    /// Stop the UI sfx given. Place this bespoke method you need in child class.
    /// </summary>
    public virtual void StopUISFX() {
      SoundManager.Instance.UISFXPlayer.StopUISFX(uiSFXEmitter: this.AmbianceEmitter);
    }
  }
}
