/*
 * Plays UI sound effects for a tutorial box. On Start it takes the TutorialBox on the same
 * GameObject and attaches one handler each to entry shown, entry completed and sequence skipped,
 * then detaches them in OnDestroy. Each handler plays its emitter through the SoundManager's
 * UISFXPlayer, or nothing if no emitter is assigned.
 */
using FMODUnity;
using Kingdom.Application.Generic.Sound;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Tutorial.Display
{
    /// <summary>
    /// RequireComponent makes Unity add a TutorialBox alongside this component, so GetComponent in
    /// Start finds one.
    /// </summary>
    [RequireComponent(typeof(TutorialBox))]
    public class TutorialBoxSFXPlayer : SerializedMonoBehaviour
    {
        #region Public & Protected Fields

        [SerializeField]
        private StudioEventEmitter completeEntryEmitter = null;
        [SerializeField]
        private StudioEventEmitter skipSequenceEmitter = null;
        [SerializeField]
        private StudioEventEmitter showEntryEmitter = null;

        #endregion Public & Protected Fields

        #region Properties

        protected TutorialBox LinkedTutorialBox { get; private set; }

        #endregion Properties

        #region Protected Methods

        protected virtual void TriggerEntryShownSFX()
        {
            if (showEntryEmitter != null)
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(showEntryEmitter, null);
        }

        protected virtual void TriggerSetEntryCompleteSFX()
        {
            if (completeEntryEmitter != null)
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(completeEntryEmitter, null);
        }

        protected virtual void TriggerSkipSequenceSFX()
        {
            if (skipSequenceEmitter != null)
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(skipSequenceEmitter, null);
        }

        protected void OnDestroy()
        {
            // LinkedTutorialBox is null if Start never ran, and in that case nothing was attached.
            if (LinkedTutorialBox != null)
            {
                LinkedTutorialBox.OnEntryCompleted -= TriggerSetEntryCompleteSFX;
                LinkedTutorialBox.OnSequenceSkipped -= TriggerSkipSequenceSFX;
                LinkedTutorialBox.OnEntryShown -= TriggerEntryShownSFX;
            }
        }

        protected virtual void Start()
        {
            LinkedTutorialBox = GetComponent<TutorialBox>();
            LinkedTutorialBox.OnEntryCompleted += TriggerSetEntryCompleteSFX;
            LinkedTutorialBox.OnSequenceSkipped += TriggerSkipSequenceSFX;
            LinkedTutorialBox.OnEntryShown += TriggerEntryShownSFX;
        }

        #endregion Protected Methods
    }
}
