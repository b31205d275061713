/*
 * Makes a target transform pulse while any of the listed tutorial entries is in the Triggered
 * state. Start subscribes to each entry's OnStateChanged and builds a looping, paused DOTween
 * sequence. Each state change updates a set of triggered entry ids. The pulse restarts when the
 * set becomes non-empty, and pauses with the scale reset when it empties.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Tutorial.Display
{
    public class TutorialHighlighter : MonoBehaviour
    {
        #region Private Fields

        [SerializeField]
        private Transform targetTransform = default;
        [SerializeField]
        private TutorialEntry[] tutorialEntries = default;
        [SerializeField]
        private float scaleUpTarget = 1.1f;
        [SerializeField]
        private float scaleDuration = 0.4f;

        private bool isPlayingSequence;
        /// <summary>
        /// Keyed by entry Id, so two entries sharing an id count as one.
        /// </summary>
        private HashSet<string> activeEntries = new HashSet<string>();
        private Sequence pulseSequence;

        #endregion Private Fields

        #region Callbacks

        protected void CheckTutorialEntryStateChanged(TutorialEntry entry, SequenceState newState)
        {
            // Any state other than Triggered removes the entry.
            if (newState == SequenceState.Triggered)
            {
                if (!activeEntries.Contains(entry.Id))
                    activeEntries.Add(entry.Id);
            }
            else
            {
                if (activeEntries.Contains(entry.Id))
                    activeEntries.Remove(entry.Id);
            }

            // Play or Stop Sequence Based on active tutorial entries
            if (activeEntries.Count > 0)
                PlaySequence();
            else
                StopSequence();
        }

        #endregion Callbacks

        #region Protected Methods

        protected void PlaySequence()
        {
            if (isPlayingSequence)
                return;

            isPlayingSequence = true;
            // The early return keeps a running pulse from restarting; Restart rewinds and plays
            // from the scale-up whenever the pulse resumes.
            pulseSequence.Restart();
        }

        protected void StopSequence()
        {
            if (!isPlayingSequence)
                return;

            isPlayingSequence = false;
            pulseSequence.Pause();
            // Pausing can stop mid-pulse, so the scale is snapped back to one.
            targetTransform.localScale = Vector3.one;
        }

        protected void RegisterEntryEvent(TutorialEntry entry)
        {
            entry.OnStateChanged += CheckTutorialEntryStateChanged;
        }

        protected void UnRegisterEntryEvent(TutorialEntry entry)
        {
            entry.OnStateChanged -= CheckTutorialEntryStateChanged;
        }

        #endregion Protected Methods

        #region UnityCallback

        private void OnDestroy()
        {
            for (int i = 0; i < tutorialEntries.Length; i++)
            {
                UnRegisterEntryEvent(tutorialEntries[i]);
            }
        }

        private void Start()
        {
            isPlayingSequence = false;
            activeEntries.Clear();

            for (int i = 0; i < tutorialEntries.Length; i++)
            {
                RegisterEntryEvent(tutorialEntries[i]);
            }

            // Pulse setup
            pulseSequence = DOTween.Sequence();
            // Turning off auto kill keeps the sequence alive so Restart can reuse it.
            pulseSequence.SetAutoKill(false);

            // Pause sequence by default
            pulseSequence.Pause();

            // With the defaults, one loop scales to 1.1 over 0.4 s and back to 1 over 0.4 s, so
            // each pulse takes 0.8 s.
            pulseSequence.Append(targetTransform.DOScale(Vector3.one * scaleUpTarget, scaleDuration).SetEase(Ease.OutCubic));
            pulseSequence.Append(targetTransform.DOScale(Vector3.one, scaleDuration).SetEase(Ease.OutCubic));
            // -1 loops forever until StopSequence pauses it.
            pulseSequence.SetLoops(-1);
        }

        #endregion UnityCallback
    }
}
