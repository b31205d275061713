/*
 * Scrolls a strip of lot toggles. Arrow clicks slide the content by a fixed step, and camera focus
 * changes slide it so the focused lot sits centered. Start hooks Init to the road-loaded event and
 * RefreshNavigationButtons to lot unlocks. Init links each toggle to the lot world at the same
 * index, then listens for camera focus changes. The arrow buttons show only when the road has more
 * lots than the visible toggle count.
 */
namespace Kingdom.Run.Road
{
    using UnityEngine;
    using TPLib;
    using DG.Tweening;
    using UnityEngine.UI;
    using Framework;

    using Kingdom.Application.Generic;
    using Kingdom.Run.Town;
    using Kingdom.Run.House;

    public class HouseLotNavigationBar : MonoBehaviour
    {
        #region #FIELDS_SECTION ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        [Header("Settings")]
        [SerializeField] private int maximumToggleVisibility = 10;

        [SerializeField] private float scrollTweenValue = 116f;
        [SerializeField] private float scrollTweenDuration = 1f;
        [SerializeField] private Ease scrollTweenEase = Ease.OutCubic;
        
        [Header("Links")]
        [SerializeField] private HouseLotNavigationToggle[] navigationToggles = null;
        [SerializeField] private CanvasGroup navigationButtonsCanvasGroup = null;
        [SerializeField] private RectTransform scrollViewRectTransform = null;
        [SerializeField] private RectTransform navigationContent = null;

        private bool isInit;
        private Tween scrollTween;

        #endregion
        #region #METHODS_SECTION ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        public void MoveOnLeftNavigationClick()
        {
            // Killing the running tween first makes each click start from the current position
            // instead of stacking tweens.
            this.scrollTween?.Kill();
            this.scrollTween = this.navigationContent.DOAnchorPosX(this.navigationContent.anchoredPosition.x + this.scrollTweenValue, this.scrollTweenDuration).SetEase(this.scrollTweenEase);
        }
        public void MoveOnRightNavigationClick()
        {
            this.scrollTween?.Kill();
            this.scrollTween = this.navigationContent.DOAnchorPosX(this.navigationContent.anchoredPosition.x - this.scrollTweenValue, this.scrollTweenDuration).SetEase(this.scrollTweenEase);
        }

        private bool CanScroll()
        {
            // With the default of 10, this becomes true once LastHouseLotIndex reaches 10.
            return TownManager.Exist() && TownManager.Instance.Road.LastHouseLotIndex > this.maximumToggleVisibility - 1;
        }

        private void Init(bool show)
        {
            // Returning before the unsubscribe keeps Init hooked to the road-loaded event, so a
            // later call with true still performs the setup once.
            if (!show) return;

            this.RefreshNavigationButtons();

            for (int i = 0; i < this.navigationToggles.Length; i++)
            {
                this.navigationToggles[i].Init();
                // Toggles beyond the number of lot worlds stay unlinked.
                if (RoadView.Instance.RoadWorld.HouseLotWorlds.Count > i)
                    this.navigationToggles[i].ChangeLinkedHouseLotWorld(RoadView.Instance.RoadWorld.HouseLotWorlds[i]);
            }

            RoadView.Instance.RoadCamera.OnFocusedLotChanged += this.RefreshBarPositionAfterMoving;

            this.isInit = true;
            SceneLoader.Instance.OnRoadLoaded -= this.Init;
        }

        private void RefreshNavigationButtons()
        {
            this.navigationButtonsCanvasGroup?.Display(this.CanScroll());
            // Once scrolling is possible the buttons stay shown, so the unlock subscription is
            // dropped. OnDestroy drops it only while scrolling is still impossible, which matches
            // this.
            if (this.CanScroll())
                TownManager.Instance.Road.OnNewHouseLotUnlocked -= this.RefreshNavigationButtons;
        }

        private void RefreshBarPositionAfterMoving()
        {
            if (!this.CanScroll()) return;
            this.scrollTween?.Kill();

            float viewPortWidth = this.scrollViewRectTransform.sizeDelta.x;
            float contentWidth = this.navigationContent.sizeDelta.x + viewPortWidth;

            // Target x is half the viewport minus the focused lot's fraction of the whole width.
            // For example, viewport 400 and content 800 give a width of 1200; lot 5 of last index
            // 10 gives 200 + 0.5 × -1200 = -400.
            this.scrollTween = this.navigationContent.DOAnchorPosX(viewPortWidth / 2f + (float)RoadView.Instance.RoadCamera.CurrentLotIndex / TownManager.Instance.Road.LastHouseLotIndex * -contentWidth, this.scrollTweenDuration).SetEase(this.scrollTweenEase);
        }

        #endregion
        #region #UNITY ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        private void Start()
        {
            SceneLoader.Instance.OnRoadLoaded += this.Init;

            TownManager.Instance.Road.OnNewHouseLotUnlocked += this.RefreshNavigationButtons;
        }

        private void OnDestroy()
        {
            // isInit tells which subscriptions are live, because Init removes itself from the
            // road-loaded event and adds the camera handler.
            if (SceneLoader.Exist() && !this.isInit) SceneLoader.Instance.OnRoadLoaded -= this.Init;
            if (RoadView.Exist() && this.isInit)     RoadView.Instance.RoadCamera.OnFocusedLotChanged -= this.RefreshBarPositionAfterMoving;
            if (TownManager.Exist() && !this.CanScroll()) TownManager.Instance.Road.OnNewHouseLotUnlocked -= this.RefreshNavigationButtons;
        }

        #endregion
    }
}
