/*
 * Plays a UI sound whenever the villager count HUD on the same object reports a villager added or
 * removed. Start finds that HUD and subscribes both handlers, and OnDestroy removes them.
 */
using FMODUnity;
using Kingdom.Application.Generic.Sound;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Sound
{
    [RequireComponent(typeof(VillagerCountHUD))]
    public class VillagerCountSFXPlayer : MonoBehaviour
    {
        [SerializeField] private StudioEventEmitter newVillagerSFX = default;
        [SerializeField] private StudioEventEmitter exiledVillagerSFX = default;

        private VillagerCountHUD villagerCountHUD;

        protected virtual void OnDestroy()
        {
            // villagerCountHUD is only assigned in Start, so an object destroyed before Start ran
            // has nothing to unsubscribe.
            if (villagerCountHUD != null)
            {
                villagerCountHUD.OnCountVillagerAdded -= PlayNewVillagerSound;
                villagerCountHUD.OnCountVillagerRemoved -= PlayExiledVillagerSound;
            }
        }

        protected virtual void PlayExiledVillagerSound(Run.Villager.Villager villager)
        {
            // An unassigned emitter simply means silence; the villager argument is not used by
            // either handler.
            if (exiledVillagerSFX != null)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(exiledVillagerSFX);
            }
        }

        protected virtual void PlayNewVillagerSound(Run.Villager.Villager villager)
        {
            if (newVillagerSFX != null)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(newVillagerSFX);
            }
        }

        protected virtual void Start()
        {
            // RequireComponent keeps a VillagerCountHUD on this GameObject, so this lookup is
            // expected to succeed.
            villagerCountHUD = GetComponent<VillagerCountHUD>();

            villagerCountHUD.OnCountVillagerAdded += PlayNewVillagerSound;
            villagerCountHUD.OnCountVillagerRemoved += PlayExiledVillagerSound;
        }
    }
}
