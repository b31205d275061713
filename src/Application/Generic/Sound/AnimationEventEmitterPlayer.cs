using FMODUnity;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound {
  public class AnimationEventEmitterPlayer : MonoBehaviour {
    /// <summary>
    /// Function that plays a studio event emitter.
    /// This function should be placed on animation event with the emitter as a parameter.
    /// Can be used for world or ui SFX.
    /// </summary>
    /// <param name="emitter"> The studio emitter that is suppose to play the SFX</param>
    public void PlayEventEmitter(StudioEventEmitter emitter) {
      if (SoundManager.Instance.UISFXPlayer.IsSFXPlaying(uiSFXEmitter: emitter) == true) {
        return;
      }

      SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: emitter);
    }
  }
}
