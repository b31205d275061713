/*
 * Runs the credits screen. When shown, it scrolls the content up past the canvas and moves a
 * castle and butterfly elements with DOTween, each started after a delay set in the inspector.
 * Showing is driven by SceneLoader's credits state at Awake and its OnCreditsLoaded event. The
 * cancel input or the end of the scroll calls Quit, which kills all DOTween tweens and returns to
 * the main menu. OnDestroy removes the event subscriptions and any pending launches.
 */
using DG.Tweening;
using Kingdom.Application.Generic;
using Kingdom.Application.Input;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.MetaUnlock
{
    public class CreditsView : View<CreditsView>
    {
        #region VARIABLES
        #region Inspector

        [SerializeField] private RectTransform rectCanvas = default;
        [SerializeField] private RectTransform rectContent = default;

        [SerializeField] private Transform transCastle = default;
        [SerializeField] private Transform transHolderButterfly = default;
        [SerializeField] private Transform transButterfly = default;

        [SerializeField] private GameObject goUI = default;

        [SerializeField] private float tweenScrollDuration = default;

        [SerializeField] private Vector3 tweenCastlePosition = default;
        [SerializeField] private float tweenCastleMoveStartTime = 0f;
        [SerializeField] private float tweenCastleMoveDuration = default;
        [SerializeField] private Ease tweenCastleMoveEase = default;

        [SerializeField] private float tweenHolderButterflyMoveStartTime = 0f;
        [SerializeField] private Vector3 tweenHolderButterflyPosition = default;
        [SerializeField] private float tweenHolderButterflyMoveDuration = default;
        [SerializeField] private Ease tweenHolderButterflyMoveEase = default;

        [SerializeField] private Vector3 tweenButterflyPosition = default;
        [SerializeField] private float tweenButterflyMoveDuration = default;
        [SerializeField] private Ease tweenButterflyMoveEase = default;

        #endregion
        #endregion

        /// <summary>
        /// KillAll stops every active DOTween tween in the game, not only this view's, before the
        /// scene change.
        /// </summary>
        public void Quit()
        {
            DOTween.KillAll();
            SceneLoader.Instance.GoBackToMainMenu();
        }

        protected override void Display(bool show)
        {
            base.Display(show);

            // Any earlier launch is cleared so hiding stops the credits and showing starts them once.
            CancelInvoke(nameof(LaunchScroll));
            CancelInvoke(nameof(LaunchCastleTween));
            CancelInvoke(nameof(LaunchButterflyTween));
            rectContent.DOKill();
            transCastle.DOKill();
            transHolderButterfly.DOKill();
            transButterfly.DOKill();

            if (!show)
                return;

            // The scroll starts after a fixed 0.1 seconds, while the castle and butterfly delays
            // come from the inspector; all are counted from this call in scaled game time.
            Invoke(nameof(LaunchScroll), 0.1f);
            Invoke(nameof(LaunchCastleTween), tweenCastleMoveStartTime);
            Invoke(nameof(LaunchButterflyTween), tweenHolderButterflyMoveStartTime);
        }

        protected override void Awake()
        {
            base.Awake();

            // Applies the current credits state at startup, then subscribes for later changes;
            // SceneLoader must already exist, since it is used here without an Exist check.
            Display(SceneLoader.Instance.IsCreditsViewActive());
            SceneLoader.Instance.OnCreditsLoaded += Display;

            // Switches input to the Credits action map while this view is active.
            InputMapManager.Instance.ChangeActionMap(InputMapManager.Maps.Credits);

            if (InputActionManager.Exist())
                InputActionManager.Instance.OnCancelPerformed += Quit;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The Exist checks avoid using singletons that may already be gone by the time this
            // object is destroyed.
            if (SceneLoader.Exist())
                SceneLoader.Instance.OnCreditsLoaded -= Display;

            if (InputActionManager.Exist())
                InputActionManager.Instance.OnCancelPerformed -= Quit;

            CancelInvoke(nameof(LaunchScroll));
            CancelInvoke(nameof(LaunchCastleTween));
            CancelInvoke(nameof(LaunchButterflyTween));
        }

        protected override void Refresh()
        {

        }

        private void LaunchScroll()
        {
            // Resetting to zero first makes every show restart the scroll from the top.
            rectContent.anchoredPosition = Vector3.zero;
            // The target Y is the content height plus the canvas height, so content 3000 tall on a
            // canvas 1080 tall moves to 4080, reached at a constant speed over
            // tweenScrollDuration; on completion, Quit leaves to the main menu.
            rectContent.DOAnchorPosY(rectContent.rect.height + rectCanvas.rect.height, tweenScrollDuration).SetEase(Ease.Linear).OnComplete(Quit);
        }

        private void LaunchCastleTween()
        {
            // A single local-space move with no loop.
            transCastle.DOLocalMove(tweenCastlePosition, tweenCastleMoveDuration).SetEase(tweenCastleMoveEase);
        }

        private void LaunchButterflyTween()
        {
            // The holder makes one move, while the butterfly below starts its own looping move at
            // the same moment.
            transHolderButterfly.DOLocalMove(tweenHolderButterflyPosition, tweenHolderButterflyMoveDuration).SetEase(tweenHolderButterflyMoveEase);

            // The loop count of -1 repeats forever, back and forth; only Quit's KillAll or a later Display stops it.
            transButterfly.DOLocalMove(tweenButterflyPosition, tweenButterflyMoveDuration).SetEase(tweenButterflyMoveEase).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
