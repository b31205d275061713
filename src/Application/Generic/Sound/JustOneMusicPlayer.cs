using FMODUnity;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound {
  /// <summary>
  /// Plays a single music track as soon as the component starts.
  /// </summary>
  public class JustOneMusicPlayer : MonoBehaviour {
    [SerializeField] private StudioEventEmitter musicToPlay;

    /// <summary>
    /// A null track is skipped, so the current music keeps playing.
    /// </summary>
    private void Start() {
      if (this.musicToPlay != null) {
        TPSingleton<SoundManager>.Instance.MusicPlayer.ChangeMusic(newMusic: this.musicToPlay);
      }
    }
  }
}
