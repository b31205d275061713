using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound {
  /// <summary>
  /// Class that will allow the game to play various ambiances depending on which part of the game is played.
  /// </summary>
  public class AmbiancePlayer : UISFXPlayer {
    /// <summary>
    /// Maps each ambiance emitter to every scene index it should play in; one emitter can cover
    /// several scenes.
    /// </summary>
    [SerializeField] private Dictionary<StudioEventEmitter, int[]> ambiancesBySceneIndexes;

    /// <summary>
    /// Used to play a new ambience for world SFX. Not supposed to be used for UI.
    /// </summary>
    /// <param name="studioEventEmitter">The studio emitter that is supposed to play SFX. </param>
    public void PlayWorldAmbiance(StudioEventEmitter studioEventEmitter, Vector3 position) {
      // Plays through the shared UI player first, so the keyed instance exists before it is moved.
      this.PlayUISFX(studioEventEmitter);
      // Whitespace is stripped from the emitter name to build the key, the same scheme MusicPlayer
      // uses for its ids.
      var emitterKeyName = TPSingleton<SoundManager>.Instance.RegexWhitespace.Replace(studioEventEmitter.name,
          string.Empty);

      // If no instance is registered under that key, the position is simply not applied.
      if (this.SfxEmitters.ContainsKey(key: emitterKeyName) == true) {
        this.SfxEmitters[key: emitterKeyName].transform.position = position;
      }
    }

    /// <summary>
    /// Refresh the number of buildings built in parameters for FMOD.
    /// </summary>
    public void RefreshBuildingCount() {
      // Pushes the current count into the FMOD global parameter so the ambiance mix follows town
      // growth.
      SoundManager.SetGlobalParameter(soundParameterId: "BuildingNbBuilt",
          value: TPSingleton<TownManager>.Instance.BuildingOwner.BuildingBuildCount);
    }

    /// <summary>
    /// Refresh the number of houses built in parameters for FMOD.
    /// </summary>
    public void RefreshHouseCount() {
      SoundManager.SetGlobalParameter(soundParameterId: "House_Count",
          value: TPSingleton<TownManager>.Instance.Road.Houses.Count);
    }

    /// <summary>
    /// Each emitter keeps playing if any of its scenes is active, and stops if none is; one that is
    /// already playing is not restarted.
    /// </summary>
    private void OnSceneChanged() {
      foreach (var relatedScene in this.ambiancesBySceneIndexes) {
        var isValid = false;

        for (var i = 0; i < relatedScene.Value.Length; i++) {
          if (TPSingleton<SceneLoader>.Instance.IsSceneActive(index: relatedScene.Value[i]) != true) {
            continue;
          }

          if (relatedScene.Key.IsPlaying() == false) {
            relatedScene.Key.Play();
          }

          isValid = true;

          // A single active scene is enough, so the rest of the indexes are skipped.
          break;
        }

        if (isValid == false && relatedScene.Key.IsPlaying() == true) {
          relatedScene.Key.Stop();
        }
      }
    }

    /// <summary>
    /// Also runs right away, because the scene that is already loaded raised its finish event
    /// before this subscription.
    /// </summary>
    private void Start() {
      TPSingleton<SceneLoader>.Instance.OnStartLoading += this.StopAllAmbiances;
      TPSingleton<SceneLoader>.Instance.OnFinishLoading += this.OnSceneChanged;
      // The town and road hooks are attached only once a run starts, since TownManager's owners
      // are used only from there on.
      TPSingleton<SceneLoader>.Instance.OnRunStarted += this.InstanceOnOnRunStarted;
      this.OnSceneChanged();
    }

    private void StopAllAmbiances() {
      foreach (var playingEmitter in this.ambiancesBySceneIndexes.Keys.Where(predicate: studioEventEmitter =>
          studioEventEmitter.IsPlaying())) {
        playingEmitter.Stop();
      }
    }

    private void InstanceOnOnRunStarted() {
      TPSingleton<TownManager>.Instance.Road.OnNewHouseBought += this.RefreshHouseCount;
      TPSingleton<TownManager>.Instance.BuildingOwner.OnBuildingUnlocked += this.RefreshBuildingCount;
      // Refreshes once immediately so the parameters are correct before the first house or unlock
      // event.
      this.RefreshHouseCount();
      this.RefreshBuildingCount();
    }
  }
}
