/*
 * Slides a panel vertically between a folded and an unfolded position. It folds when the dating
 * popup opens and unfolds when that popup starts closing. Fold and Unfold do nothing if the panel
 * is already in that state. Every change flips IsFolded, kills any running tween, and then tweens
 * or snaps the panel's Y to the target's position. A static Instance set in Start lets a dev
 * console command toggle the last started panel.
 */
using DG.Tweening;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tween;
using Kingdom.Run.Timing;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Timing.HUD
{
    public class TimeHUDFoldablePart : SerializedMonoBehaviour
    {
        #region MEMBERS

        [SerializeField] private RectTransform foldablePanel = default;
        [SerializeField] private TweenMoveToSettings foldedSettings = default;
        [SerializeField] private TweenMoveToSettings unfoldedSettings = default;

        /// <summary>
        /// Only one fold tween runs at a time; ChangeFolded kills the previous one before starting
        /// another.
        /// </summary>
        private Tween foldTween;

        #endregion

        #region PROPERTIES

        public bool IsFolded { get; private set; }
        private static TimeHUDFoldablePart Instance { get; set; }

        #endregion

        #region METHODS

        public void Fold()
        {
            if (IsFolded)
            {
                return;
            }

            ChangeFolded();
        }

        public void Unfold()
        {
            if (IsFolded == false) { 
                return; 
            }

            ChangeFolded();
        }

        /// <summary>
        /// Unlike Fold and Unfold, toggling has no state guard.
        /// </summary>
        public void ToggleFold() => ChangeFolded();

        protected void ChangeFolded(bool useTween = true)
        {
            // IsFolded flips first, so the destination chosen below belongs to the new state.
            IsFolded = !IsFolded;

            KillTween();

            if (useTween == true)
            {
                TweenMoveToSettings tweenMoveToSettings = IsFolded ? foldedSettings : unfoldedSettings;
                // Only Y is animated toward the destination's world position; X and Z stay as they
                // are.
                foldTween = foldablePanel
                    .DOMoveY(tweenMoveToSettings.DestinationRectTransform.position.y, tweenMoveToSettings.TweenDuration)
                    .SetEase(tweenMoveToSettings.TweenEasing);
            }
            else
            {
                // Without a tween, the panel jumps straight to the target Y.
                foldablePanel.position = new Vector3(foldablePanel.position.x, (IsFolded ? foldedSettings.DestinationRectTransform : unfoldedSettings.DestinationRectTransform).position.y, foldablePanel.position.z);
            }
        }

        protected void KillTween()
        {
            foldTween?.Kill();
            foldTween = null;
        }

        protected void Start()
        {
            Instance = this;

            TPSingleton<UILinker>.Instance.DatingPopup.OnPopupOpened += Fold;
            TPSingleton<UILinker>.Instance.DatingPopup.OnPopupStartClosing += Unfold;
        }

        protected void OnDestroy()
        {
            if (TPSingleton<UILinker>.Exist() == true)
            {
                TPSingleton<UILinker>.Instance.DatingPopup.OnPopupOpened -= Fold;
                TPSingleton<UILinker>.Instance.DatingPopup.OnPopupStartClosing -= Unfold;
            }
        }

        [DevConsoleCommand("TimeHUDToggle")]
        public static void DBG_TimeHUDToggle()
        {
            if (Instance != null)
            {
                Instance.ChangeFolded();
            }
        }

        #endregion
    }
}
