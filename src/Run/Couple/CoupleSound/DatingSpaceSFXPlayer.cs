/*
 * Plays sounds for the dating scenes. Good or bad answers play emitter arrays, a scene change
 * plays one emitter, and the end of the date plays success or failure and then stops a set of
 * emitters. It subscribes to three DatingScenesPlayer events in Start and unsubscribes in
 * OnDestroy. Each handler stays silent while the dating popup is closed.
 */
using FMODUnity;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.Couple.DatingScene;
using Sirenix.Utilities;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple.CoupleSound
{
    public class DatingSpaceSFXPlayer : MonoBehaviour
    {
        [SerializeField] private StudioEventEmitter dateSucceedEmitter;
        [SerializeField] private StudioEventEmitter dateFailedEmitter;
        /// <summary>
        /// Every emitter in the array plays at once for a single answer.
        /// </summary>
        [SerializeField] private StudioEventEmitter[] dateLevelUpEmitter;
        [SerializeField] private StudioEventEmitter[] dateLevelDownEmitter;
        [SerializeField] private StudioEventEmitter newSceneEmitter;
        [SerializeField] private StudioEventEmitter[] emittersToStop;

        private void PlayAnswerSFX(DatingSceneTopicAnswer topicAnswer)
        {
            if (TPSingleton<UILinker>.Instance.DatingPopup.IsOpened == false)
            {
                return;
            }

            // A good answer plays the level-up set and a bad answer plays the level-down set. If
            // the matching array is empty, the else branch does not catch it, because it also
            // tests the answer, so nothing plays.
            if (this.dateLevelUpEmitter.IsNullOrEmpty() == false && topicAnswer.IsGoodAnswer)
            {
                this.dateLevelUpEmitter.ForEach(emitter =>
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(emitter);
            });
            }
            else if (this.dateLevelDownEmitter.IsNullOrEmpty() == false && topicAnswer.IsGoodAnswer == false)
            {
                this.dateLevelDownEmitter.ForEach(emitter =>
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(emitter);
            });
            }
        }

        private void PlayNewSceneSFX()
        {
            if (TPSingleton<UILinker>.Instance.DatingPopup.IsOpened == false)
            {
                return;
            }

            if (this.newSceneEmitter != null)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(this.newSceneEmitter);
            }
        }

        private void PlayDateEndSFX()
        {
            // When this guard returns early, emittersToStop below is not stopped either.
            if (TPSingleton<UILinker>.Instance.DatingPopup.IsOpened == false || DatingSpace.Exist() == false || DatingSpace.Instance.PotentialCouple == null)
            {
                return;
            }
            else if (this.dateSucceedEmitter != null && DatingSpace.Instance.PotentialCouple.IsSuccessful)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(this.dateSucceedEmitter);
            }
            else if (this.dateFailedEmitter != null && DatingSpace.Instance.PotentialCouple.IsSuccessful == false)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(this.dateFailedEmitter);
            }

            // Stopping runs after the outcome sound, whichever one played. A null array is
            // skipped.
            this.emittersToStop?.ForEach(emitter =>
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.StopUISFX(emitter);
            });
        }

        private void OnDestroy()
        {
            // If the scenes player is already gone, there is nothing to unsubscribe from, and
            // reading Instance is avoided.
            if (DatingScenesPlayer.Exist() == false)
            {
                return;
            }
            
            DatingScenesPlayer.Instance.OnPlayerAnswerSelected -= PlayAnswerSFX;
            DatingScenesPlayer.Instance.OnPlayingScenesComplete -= PlayDateEndSFX;
            DatingScenesPlayer.Instance.OnSceneChanged -= PlayNewSceneSFX;

            return;
        }

        private void Start()
        {
            // Requires DatingScenesPlayer.Instance to exist by the time this Start runs.
            DatingScenesPlayer.Instance.OnPlayerAnswerSelected += PlayAnswerSFX;
            DatingScenesPlayer.Instance.OnPlayingScenesComplete += PlayDateEndSFX;
            DatingScenesPlayer.Instance.OnSceneChanged += PlayNewSceneSFX;
        }
    }
}
