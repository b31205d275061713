/*
 * Plays the sounds and music cues for opening and closing an event popup. On open, it stores the
 * popup's event content and uses that event's id to look up a specific open emitter, falling back
 * to the default OpenEmitter. If a music parameter is registered for that id, it triggers it. On
 * close, the stored content decides whether the reset parameters are triggered, and then the
 * stored content is cleared. Open must therefore run before close for the reset to happen.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Application.Generic.Sound.Parameters;
using Kingdom.Run.TownEvent.EventPopup;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventSound
{
    [RequireComponent(typeof(EventPopup.EventPopup))]
    public class EventPopupSFXPlayer : PopupDisplaySFXPlayer
    {
        /// <summary>
        /// Keyed by event content id; an entry overrides the default open sound for that event.
        /// </summary>
        [SerializeField] private Dictionary<string, FMODUnity.StudioEventEmitter> eventOpenEmitters;
        /// <summary>
        /// Keyed by event content id. The same keys also decide, on close, whether the reset
        /// parameters run.
        /// </summary>
        [SerializeField] private Dictionary<string, SoundChangeParameterData> musicParameters;
        [SerializeField] private SoundChangeParameterData[] resetMusicChangeParameterData;

        private EventPopup.EventPopup EventPopup => LinkedPopup as EventPopup.EventPopup;

        private EventContent EventContent { get;  set; }

        protected override void TriggerOpenSFX()
        {
            // Stored so that the close handler checks the event that was opened, even if the
            // popup's content changes before closing.
            EventContent = EventPopup.EventContent;
            
            // 1st Condition is to check the event content has a specific music, 2nd, if not play the default sound
            if (EventPopup.EventContent != null && this.eventOpenEmitters != null && this.eventOpenEmitters.ContainsKey(EventPopup.EventContent.Id))
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(this.eventOpenEmitters[EventPopup.EventContent.Id]);
            else if (OpenEmitter != null)
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(OpenEmitter);
            
            if (EventPopup.EventContent != null && this.musicParameters != null && this.musicParameters.ContainsKey(EventPopup.EventContent.Id))
                this.musicParameters[EventPopup.EventContent.Id].Trigger();
        }

        protected override void TriggerCloseSFX()
        {
            base.TriggerCloseSFX();
            
            // Resets run only when the opened event had its own music parameter, so events that
            // never changed the music leave it untouched.
            if (EventContent != null && this.musicParameters != null && this.musicParameters.ContainsKey(EventContent.Id))
                foreach (var t in this.resetMusicChangeParameterData)
                {
                    t.Trigger();
                }

            // Cleared so a later close without a matching open does not reset the music again.
            EventContent = null;
        }
    }
}
