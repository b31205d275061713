/*
 * Plays dating popup sounds: an extra sound when the popup opens, and a failure sound when a date
 * is stopped while the popup is open. It hooks a static DatingSpace event in Start and releases it
 * in OnDestroy.
 */
using FMODUnity;
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.Couple.DatingPopup;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple.CoupleSound
{
    [RequireComponent(typeof(DatingPopup.DatingPopup))]
    public class DatingPopupSFXPlayer : PopupDisplaySFXPlayer
    {
        [SerializeField] private StudioEventEmitter dateFailedEmitter;
        [SerializeField] private StudioEventEmitter tindraOpenEmitter;

        /// <summary>
        /// RequireComponent keeps a DatingPopup on the same object. This cast yields null if
        /// LinkedPopup is some other popup type.
        /// </summary>
        private DatingPopup.DatingPopup DatingPopup => this.LinkedPopup as DatingPopup.DatingPopup;

        protected override void TriggerOpenSFX()
        {
            base.TriggerOpenSFX();
            if (this.tindraOpenEmitter != null)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(this.tindraOpenEmitter);
            }
        }

        protected override void Start()
        {
            base.Start();

            // The event is static, so it outlives this component. OnDestroy must remove the
            // handler, or it would later be called on a destroyed object.
            DatingSpace.OnVillagersDateStopped += PlayDateStopSFX;
        }

        private void OnDestroy()
        {
            DatingSpace.OnVillagersDateStopped -= PlayDateStopSFX;
        }

        private void PlayDateStopSFX(Villager.Villager leftVillager, Villager.Villager rightVillager, DatingStopReason reason)
        {
            if (this.dateFailedEmitter != null && this.DatingPopup.IsOpened)
            {
                // Only a date level dropping below zero or a stop caused by an event plays the
                // failure sound. Other stop reasons stay silent.
                if (reason == DatingStopReason.DateLevelBelow0 || reason == DatingStopReason.AnEvent)
                {
                    TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(this.dateFailedEmitter);
                }
            }
        }
    }
}
