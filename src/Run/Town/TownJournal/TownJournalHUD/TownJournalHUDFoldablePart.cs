/*
 * Moves the journal panel up and down between three vertical stops given by reference
 * RectTransforms: folded, fully unfolded and partly unfolded. The starting stop is set instantly
 * during Start, and later changes are tweened. Unfolding is refused while the dating popup is
 * open. A forced fold records the player's earlier state so it can be restored later, and any
 * button click discards that record.
 */
using System;

using Sirenix.OdinInspector;

using DG.Tweening;

using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tween;

using TPLib;

using UnityEngine;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD
{
    public class TownJournalHUDFoldablePart : SerializedMonoBehaviour
    {
        #region Enums

        public enum FoldState
        {
            /// <summary>
            /// None means no state has been applied yet; it has no tween settings of its own.
            /// </summary>
            None = -1,
            Folded = 0,
            UnfoldedCompletety = 1,
            UnfoldedPartially = 2
        }

        #endregion Enums

        [SerializeField] RectTransform foldablePanel;
        [SerializeField] TweenMoveToSettings foldedSettings;
        [SerializeField] TweenMoveToSettings unfoldedCompletelySettings;
        [SerializeField] TweenMoveToSettings unfoldedPartiallySettings;

        [SerializeField] FoldState startingFoldState;

        /// <summary>
        /// None means no forced fold is waiting to be undone.
        /// </summary>
        FoldState foldStateBeforeForceFold = FoldState.None;

        Tween foldTween;
        bool isInitialized;

        public FoldState CurrentFoldState { get; protected set; } = FoldState.None;
        public bool CanUnfold
        {
            // Folding is always allowed; only the unfolded states are blocked by the open popup.
            get => !TPSingleton<UILinker>.Instance.DatingPopup.IsOpened;
        }

        // Events

        public event Action<FoldState> OnFoldStateChanged = new(_ => { });

        #region API

        public bool TryChangeState(FoldState newState)
        {
            // Asking for the current state, or for an unfolded state while the popup is open,
            // changes nothing and returns false.
            if (CurrentFoldState == newState || (newState != FoldState.Folded && !CanUnfold))
                return false;

            TweenMoveToSettings destinationTweenSettings = null;

            // Only the three real states fill destinationTweenSettings.
            switch (newState)
            {
                case FoldState.Folded:
                    destinationTweenSettings = foldedSettings;
                    break;

                case FoldState.UnfoldedCompletety:
                    destinationTweenSettings = unfoldedCompletelySettings;
                    break;

                case FoldState.UnfoldedPartially:
                    destinationTweenSettings = unfoldedPartiallySettings;
                    break;
            }

            // Any running tween is stopped first so two tweens never move the same panel at once.
            KillTween();

            // Before Init finishes, the panel snaps into place instead of animating. Only Y
            // changes in both branches, so the horizontal placement set elsewhere is kept.
            if (isInitialized)
            {
                foldTween = foldablePanel.DOMoveY(destinationTweenSettings.DestinationRectTransform.position.y,
                destinationTweenSettings.TweenDuration)
                    .SetEase(destinationTweenSettings.TweenEasing);
            }
            else
            {
                foldablePanel.position = new(foldablePanel.position.x,
                destinationTweenSettings.DestinationRectTransform.position.y,
                foldablePanel.position.z);
            }

            // The state and its event change at once, before any tween finishes, so listeners see
            // the target state, not the current position.
            CurrentFoldState = newState;
            OnFoldStateChanged(newState);

            return true;
        }

        #endregion API

        #region Button Events

        public void ForceFold()
        {
            // Only the first forced fold records a state. If the player was partly unfolded, two
            // forced folds in a row still record the partly unfolded state and not Folded.
            if (foldStateBeforeForceFold == FoldState.None) 
            {
                foldStateBeforeForceFold = CurrentFoldState;
            }
            Fold();
        }
        public void OnClickFoldButton()
        {
            // A player click overrides any pending restore, so a later RestorePlayerFoldState does
            // nothing.
            ResetFoldStateBeforeForceFold();

            Fold();
        }
        public void OnClickUnfoldCompletelyButton()
        {
            ResetFoldStateBeforeForceFold();

            UnfoldCompletely();
        }
        public void OnClickUnfoldPartiallyButton()
        {
            ResetFoldStateBeforeForceFold();

            UnfoldPartially();
        }
        public void RestorePlayerFoldState()
        {
            if(foldStateBeforeForceFold != FoldState.None)
            {
                // The record is cleared only if the change succeeds. While the popup still blocks
                // unfolding, or the panel is already in that state, it stays pending for a later
                // call.
                if (TryChangeState(foldStateBeforeForceFold))
                {
                    ResetFoldStateBeforeForceFold();
                }
            }
        }

        #endregion Button Events

        #region Others

        protected void Init()
        {
            isInitialized = false;
            // Resetting to None keeps TryChangeState from rejecting the starting state as
            // unchanged.
            CurrentFoldState = FoldState.None;

            ResetFoldStateBeforeForceFold();

            TryChangeState(startingFoldState);

            // Set only after the first placement, so that placement snaps and every later change
            // tweens.
            isInitialized = true;
        }
        protected void Start()
        {
            Init();
        }

        #endregion Others

        #region Methods

        protected void Fold()
        {
            TryChangeState(FoldState.Folded);
        }
        protected void KillTween()
        {
            foldTween?.Kill();
            foldTween = null;
        }
        protected void ResetFoldStateBeforeForceFold()
        {
            foldStateBeforeForceFold = FoldState.None;
        }
        protected void UnfoldCompletely()
        {
            TryChangeState(FoldState.UnfoldedCompletety);
        }
        protected void UnfoldPartially()
        {
            TryChangeState(FoldState.UnfoldedPartially);
        }

        #endregion Methods
    }
}
