/*
 * Keeps one emitter per music track, keyed by the emitter's name with RegexWhitespace matches
 * removed, and switches the current track between them. The first time a key is seen, ChangeMusic
 * instantiates a copy of the given emitter under this object; later calls with the same key reuse
 * that copy. Start plays the default track when the town or road view is active, then follows
 * main-menu loading events. Dev console commands and a key converter work directly on the same
 * dictionary.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using Kingdom.Run;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Debugging.Console;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound {
  /// <summary>
  /// This class manages the various musics tracks in the game.
  /// </summary>
  public class MusicPlayer : SerializedMonoBehaviour {
    /// <summary>
    /// Entries serialized here are used as they are; keys added at runtime map to instantiated
    /// copies.
    /// </summary>
    [SerializeField] private Dictionary<string, StudioEventEmitter> musicEmitters = new();
    [SerializeField] private StudioEventEmitter                     defaultMusic;

    private StudioEventEmitter currentMusic;

    /// <summary>
    /// Method that will change the current playing music.
    /// </summary>
    /// <param name="newMusic">The new music to play.</param>
    public void ChangeMusic(StudioEventEmitter newMusic) {
      if (newMusic == null) {
        SoundManager.Instance.LogError(message: "Trying to change the music with a null value.",
            logLevel: CLogLevel.VERBOSE, pushOnScreen: true, pushInCrashlytics: true);

        return;
      }

      SoundManager.Instance.Log(message: "Trying to change the current music with " + newMusic.gameObject.name + ".",
          logLevel: CLogLevel.LOW, pushOnScreen: false, pushInCrashlytics: false);

      var actualMusicId = TPSingleton<SoundManager>.Instance.RegexWhitespace.Replace(newMusic.name, string.Empty);

      // The dictionary stores the instantiated copy, not the emitter that was passed in, so every
      // later play or stop acts on the copy.
      if (this.musicEmitters.ContainsKey(key: actualMusicId) == false) {
        var musicInstance = Instantiate(original: newMusic, parent: this.transform);
        this.musicEmitters.Add(key: actualMusicId, value: musicInstance);
      }

      // Requesting the track that is already current skips the stop, and PlayMusic then only logs
      // that it is already playing. For a different track, the old event instance is released and
      // its user data cleared before the old track is stopped.
      if (this.currentMusic != this.musicEmitters[key: actualMusicId]) {
        this.currentMusic?.EventInstance.release();
        this.currentMusic?.EventInstance.setUserData(userdata: IntPtr.Zero);
        this.currentMusic?.Stop();
      }
      // currentMusic is assigned from the dictionary in both branches, so it always points at the
      // stored copy.
      this.currentMusic = this.musicEmitters[key: actualMusicId];

      this.PlayMusic();
    }

    public void ChangeToDefaultMusic() {
      this.ChangeMusic(newMusic: this.defaultMusic);
    }

    /// <summary>
    /// Method that will play the current music in this player.
    /// </summary>
    public void PlayMusic() {
      // PlayMusic and StopMusic each log a warning and return without acting when there is no
      // current track or the track is already in the requested state.
      if (this.currentMusic == null) {
        SoundManager.Instance.LogWarning(
            message: "Trying to play the music but there is no current music.",
            logLevel: CLogLevel.LOW, pushOnScreen: true, pushInCrashlytics: false);

        return;
      }

      if (this.currentMusic.IsPlaying() == true) {
        SoundManager.Instance.LogWarning(
            message: "Trying to play the music but it is already playing.",
            logLevel: CLogLevel.LOW, pushOnScreen: true, pushInCrashlytics: false);

        return;
      }

      this.currentMusic.Play();
    }

    /// <summary>
    /// Method that will stop the music from playing in this player.
    /// </summary>
    public void StopMusic() {
      if (this.currentMusic == null) {
        SoundManager.Instance.LogWarning(
            message: "Trying to stop the music but there is no current music.",
            logLevel: CLogLevel.LOW, pushOnScreen: true, pushInCrashlytics: false);

        return;
      }

      if (this.currentMusic.IsPlaying() == false) {
        SoundManager.Instance.LogWarning(
            message: "Trying to stop the music but it is not currently playing.",
            logLevel: CLogLevel.LOW, pushOnScreen: true, pushInCrashlytics: false);

        return;
      }

      this.currentMusic.Stop();
    }

    [ContextMenu("ForceBalVillage")]
    private void ForceBalVillage() {
      // Sets the global FMOD parameter "Music" to 1 through the studio system; it can be run from
      // the component's context menu.
      RuntimeManager.StudioSystem.setParameterByName(name: "Music", value: 1f);
    }

    private void Start() {
      TPSingleton<SceneLoader>.Instance.OnMainMenuLoaded += this.ChangeMusicInMainMenu;

      // On Start, music begins only in the town or road view; otherwise the main-menu event drives
      // it.
      if (TPSingleton<SceneLoader>.Instance.IsTownViewActive() == true ||
          TPSingleton<SceneLoader>.Instance.IsRoadViewActive() == true) {
        this.ChangeToDefaultMusic();
      }
    }

    /// <summary>
    /// True stops the current track; false switches to the default track, which restarts it if it
    /// was stopped.
    /// </summary>
    private void ChangeMusicInMainMenu(bool isMainMenuActive) {
      if (isMainMenuActive == true) {
        this.StopMusic();
      } else {
        this.ChangeToDefaultMusic();
      }
    }

    [DevConsoleCommand(id: "MusicChange")]
    public static void DBG_MusicChange() {
      var musicPlayer = TPSingleton<SoundManager>.Instance.MusicPlayer;
      // The dictionary indexer throws KeyNotFoundException when no "MusicB" key exists.
      musicPlayer.ChangeMusic(newMusic: musicPlayer.musicEmitters["MusicB"]);
    }

    [DevConsoleCommand(id: "MusicPlay")]
    public static void DBG_MusicPlay() { TPSingleton<SoundManager>.Instance.MusicPlayer.PlayMusic(); }

    [DevConsoleCommand(id: "MusicStop")]
    public static void DBG_MusicStop() { TPSingleton<SoundManager>.Instance.MusicPlayer.StopMusic(); }

    public class StringToMusicIdConverter : StringToStringCollectionEntryConverter {
      protected override List<string> Entries {
        // Each read builds a new list from the current keys, including keys added at runtime by
        // ChangeMusic.
        get { return new(TPSingleton<SoundManager>.Instance.MusicPlayer.musicEmitters.Keys); }
      }
    }
  }
}
