/*
 * Chooses the sound to play after an unlock attempt on a building popup worker slot. A separate
 * success sound is used when the slot's building is an IllegalBuilding. Start runs the base setup
 * first and then fetches the worker slot component that IsIllegal reads.
 */
using FMODUnity;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingPopup;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Application.Generic.Sound {
  [RequireComponent(typeof(IUnlockableDisplay))]
  [RequireComponent(typeof(BuildingPopupWorkerSlot))]
  public class BuildingUnlockableDisplaySFXPlayer : UnlockableDisplaySFXPlayer {
    [SerializeField]
    [UnityEngine.Tooltip("When we click and succeed to unlock for illegal slot.")]
    private StudioEventEmitter unlockIllegalSuccessEmitter;

    protected BuildingPopupWorkerSlot BuildingPopupWorkerSlot { get; private set; }

    /// <summary>
    /// IsIllegal walks the worker slot, then its building slot, then the building, and returns
    /// false as soon as any link is null.
    /// </summary>
    protected bool IsIllegal {
      get {
        return this.BuildingPopupWorkerSlot != null && this.BuildingPopupWorkerSlot.BuildingSlot != null &&
            this.BuildingPopupWorkerSlot.BuildingSlot.Building != null &&
            this.BuildingPopupWorkerSlot.BuildingSlot.Building is IllegalBuilding;
      }
    }

    /// <summary>
    /// On success, IsIllegal picks either the regular or the illegal success emitter. If the picked
    /// emitter is unassigned, nothing plays; the code does not fall back to the other one. On
    /// failure, the fail emitter plays when it is set.
    /// </summary>
    protected override void PlayTryUnlockedSFX(bool succeed) {
      if (succeed == true) {
        if (this.IsIllegal == false && this.UnlockSuccessEmitter != null) {
          SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: this.UnlockSuccessEmitter);

          return;
        }

        if (this.IsIllegal == true && this.unlockIllegalSuccessEmitter != null) {
          SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: this.unlockIllegalSuccessEmitter);

          return;
        }
      }

      if (succeed == false && this.UnlockFailEmitter != null) {
        SoundManager.Instance.UISFXPlayer.PlayUISFX(uiSFXEmitter: this.UnlockFailEmitter);
      }
    }

    protected override void Start() {
      base.Start();
      this.BuildingPopupWorkerSlot = this.GetComponent<BuildingPopupWorkerSlot>();
    }
  }
}
