/*
 * Moves a RectTransform vertically to the destination set up for a requested fold state. Once
 * initialized it tweens there with DOTween; before that it snaps there at once. TryChangeFoldState
 * is the only place that sets CurrentFoldState and raises OnFoldStateChanged. ForceFoldState saves
 * the state that was current before the first forced change, so RestorePlayerFoldState can return
 * to it and then clear it. Init snaps to the starting state and marks the object initialized;
 * Start calls Init only if nothing has called it yet.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Kingdom.Application.Generic.Tween;
using Kingdom.Application.Input;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Application.Generic
{
    public class FoldableObject : SerializedMonoBehaviour
    {
        #region Properties
        /// <summary>
        /// Starts with an empty handler, so raising the event with no subscribers does not throw.
        /// </summary>
        public event Action<FoldState> OnFoldStateChanged = foldstate => { };

        public FoldState CurrentFoldState { get; set; } = FoldState.None;
        #endregion Properties

        #region Attributes
        [SerializeField] private FoldState startingFoldState = FoldState.None;

        [SerializeField] private bool localMove;

        [SerializeField] private RectTransform target;

        /// <summary>
        /// Entries are looked up with Find, so when two entries share a FoldState only the first is
        /// used. A state with no entry makes TryChangeFoldState return false.
        /// </summary>
        [SerializeField] private List<FoldingData> foldSettings;

        private DG.Tweening.Tween foldTween;

        private bool isInitialized;

        /// <summary>
        /// None means nothing is saved. Only the first ForceFoldState after a reset stores a value,
        /// so several forces in a row keep the state from before the first one.
        /// </summary>
        private FoldState foldStateBeforeForceFold = FoldState.None;
        #endregion Attributes

        #region Methods
        public bool TryChangeFoldState(FoldState foldState, TweenCallback onCompleteCallback = null)
        {
            FoldingData foldingData = foldSettings.Find(x => x.FoldState == foldState);

            // Runs before the missing-settings check, so a running move jumps to its end (and
            // fires its completion callback) even when this request then fails.
            this.foldTween?.Complete();

            if (foldingData == null)
            {
                return false;
            }
            // Init clears the flag, so the starting state snaps into place instead of animating.
            if (this.isInitialized)
            {
                if (this.localMove == false)
                {
                    // The world branch reads the destination's world position y. The local branch
                    // reads the destination's anchored position y.
                    this.foldTween = this.target.DOMoveY(foldingData.TweenMoveToSettings.DestinationRectTransform.position.y, foldingData.TweenMoveToSettings.TweenDuration).SetEase(foldingData.TweenMoveToSettings.TweenEasing);
                }
                else
                {
                    this.foldTween = this.target.DOAnchorPosY(foldingData.TweenMoveToSettings.DestinationRectTransform.anchoredPosition.y, foldingData.TweenMoveToSettings.TweenDuration).SetEase(foldingData.TweenMoveToSettings.TweenEasing);
                }

                // The callback is attached only when a tween is made, so it never runs on the
                // instant path used before initialization.
                if (onCompleteCallback != null)
                {
                    this.foldTween.onComplete += onCompleteCallback;
                }

                this.foldTween.Play();
            }
            else 
            {
                // Only y changes, and it always uses world position, even when localMove is set.
                this.target.position = new Vector3(this.target.position.x, foldingData.TweenMoveToSettings.DestinationRectTransform.position.y, this.target.position.z);
            }

            // The state and the event change right away, while the tween may still be running.
            CurrentFoldState = foldState;

            OnFoldStateChanged(foldState);

            return true;
        }

        public void ForceFoldState(FoldState foldState, TweenCallback onComplete = null)
        {
            if (foldStateBeforeForceFold == FoldState.None)
            {
                foldStateBeforeForceFold = CurrentFoldState;
            }

            // The previous state is saved above even when this early return happens. In that case
            // onComplete is never invoked.
            if (foldState == CurrentFoldState)
            {
                return;
            }

            TryChangeFoldState(foldState, onComplete);
        }

        public void RestorePlayerFoldState(TweenCallback onComplete = null)
        {
            if (this.foldStateBeforeForceFold == FoldState.None)
            {
                return;
            }
            // The saved state is cleared only if the move succeeds, so a state with no settings
            // stays saved.
            if (TryChangeFoldState(this.foldStateBeforeForceFold, onComplete))
            {
                ResetFoldStateBeforeForceFold();
            }
        }

        public void Init()
        {
            this.isInitialized = false;

            // Reset to None so the starting state is always applied, even if it equals the old
            // state.
            CurrentFoldState = FoldState.None;

            ResetFoldStateBeforeForceFold();

            TryChangeFoldState(this.startingFoldState);

            this.isInitialized = true;
        }

        /// <summary>
        /// Unlike Complete, Kill stops the tween where it is without firing onComplete. Setting the
        /// field to null makes the next ?.Complete do nothing.
        /// </summary>
        protected void KillTween()
        {
            this.foldTween?.Kill();
            this.foldTween = null;
        }

        protected void Start()
        {
            if (this.isInitialized == false)
            {
                Init();
            }
        }

        protected void ResetFoldStateBeforeForceFold()
        {
            this.foldStateBeforeForceFold = FoldState.None;
        }
        #endregion Methods

        #region Nested Types
        public enum FoldState
        {
            /// <summary>
            /// -1 is the "no state" value, used both for the current state before Init and for
            /// "nothing saved" in foldStateBeforeForceFold.
            /// </summary>
            None = -1,
            Hidden = 0,
            Fold = 1,
            PartiallyUnfold = 2,
            Unfold = 3
        }
        [Serializable]
        public class FoldingData
        {
            public FoldState FoldState => this.foldState;
            public TweenMoveToSettings TweenMoveToSettings => this.tweenMoveToSettings;

            [SerializeField] private FoldState foldState = FoldState.None;

            [SerializeField] private TweenMoveToSettings tweenMoveToSettings;
        }
        #endregion Nested Types
    }
}
