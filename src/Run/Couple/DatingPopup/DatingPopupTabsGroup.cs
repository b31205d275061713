/*
 * Slides a vertical strip of dating tabs so that one is in view, and tracks which tab is current.
 * Every tab change goes through TryChangeDisplayedTab, which tweens the group's anchored Y to the
 * target tab's FocusedPosY, hides the old tab, shows the new one and raises OnDisplayedTabChanged.
 * Start hides all tabs and subscribes to meeting and dating events. Aborting a meeting then
 * returns to the single tab, finished profile searches and failed dates go to the meeting tab, and
 * a matched suitor goes to the dating tab.
 */
using System;
using DG.Tweening;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Run.Couple.DatingPopup.Meeting;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupTabsGroup : SerializedMonoBehaviour
    {
        /// <summary>
        /// Indices into datingTabs; the GoTo methods use the same values 0, 1 and 2, so the
        /// serialized array order must follow them.
        /// </summary>
        public static class Constants
        {
            public const int SingleTabIndex = 0;
            public const int MeetingTabIndex = 1;
            public const int DatingTabIndex = 2;
        }

        [Serializable]
        public struct PositionedTab
        {
            public DatingPopupTab DatingTab;

            /// <summary>
            /// Anchored Y that the group is tweened to when this tab becomes current.
            /// </summary>
            public float FocusedPosY;
        }

        public event Action OnDisplayedTabChanged = () => { };
        public event Action OnGoToSingleTab = () => { };
        public event Action OnGoToMatchmakingTab = () => { };
        public event Action OnGoToMeetingTab = () => { };
        public event Action OnGoToDatingTab = () => { };

        [SerializeField, Range(0, 5)] private float transitionDuration = 1;
        [SerializeField] private Ease transitionEasing = Ease.OutCubic;
        [SerializeField] private PositionedTab[] datingTabs = default;
        [SerializeField] private RectTransform groupRectTransform = default;

        private Tween transitionTween = default;

        /// <summary>
        /// Starts at 0, so Show before any change displays the first tab.
        /// </summary>
        public int CurrentTabIndex { get; private set; }
        public bool IsOnFirstTab => CurrentTabIndex == 0;

        public void GoToSingleTab()
        {
            // The tab-specific event fires only when the index actually changed.
            if (TryChangeDisplayedTab(0))
                OnGoToSingleTab();
        }
        public void GoToMeetingTab()
        {
            if(TryChangeDisplayedTab(1))
                OnGoToMeetingTab();
        }

        public void GoToMeetingTabAndDismiss()
        {
            if(TryChangeDisplayedTab(1))
                OnGoToMeetingTab();
            // The dismissal is queued on transitionTween's completion, so it runs after the slide
            // ends.
            transitionTween.OnComplete(() => TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.TryToDismiss(true, true));
        }

        public void GoToDatingTab()
        {
            if(TryChangeDisplayedTab(2))
                OnGoToDatingTab();
        }

        [ContextMenu("GoToNextTab")]
        public void GoToNextTab()
        {
            // Wraps around: with three tabs, index 2 goes back to 0.
            TryChangeDisplayedTab(CurrentTabIndex >= datingTabs.Length - 1 ? 0 : CurrentTabIndex + 1);
        }

        public void Hide()
        {
            datingTabs[CurrentTabIndex].DatingTab.Hide();
        }

        public void Refresh()
        {
            for (var i = 0; i < datingTabs.Length; ++i)
            {
                datingTabs[i].DatingTab.Refresh();
            }
        }

        public void Show()
        {
            datingTabs[CurrentTabIndex].DatingTab.Show();
        }

        private void CheckOnResolvingDate(bool isDateSuccess)
        {
            // Only a failed date moves the group; a success leaves the current tab in place here.
            if (!isDateSuccess)
                GoToMeetingTabAndDismiss();
        }

        private void OnDestroy()
        {
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.OnAbortMeeting -= GoToSingleTab;
                TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.OnProfilesSearchFinished -= GoToMeetingTab;
                TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.OnSuitorMatched -= GoToDatingTab;

                TPSingleton<TownManager>.Instance.DatingOwner.DatingSpace.OnResolvingDate -= CheckOnResolvingDate;
            }
        }

        private void Start()
        {
            for (var i = 0; i < datingTabs.Length; ++i)
            {
                datingTabs[i].DatingTab.Hide();
            }

            TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.OnAbortMeeting += GoToSingleTab;
            TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.OnProfilesSearchFinished += GoToMeetingTab;
            TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.OnSuitorMatched += GoToDatingTab;

            TPSingleton<TownManager>.Instance.DatingOwner.DatingSpace.OnResolvingDate += CheckOnResolvingDate;
        }

        private bool TryChangeDisplayedTab(int newTabIndex = 0)
        {
            // Out-of-range requests are clamped, so 5 with three tabs becomes 2, and a request for
            // the current tab returns false with no tween or events.
            newTabIndex = Mathf.Clamp(newTabIndex, 0, datingTabs.Length - 1);

            if (newTabIndex == CurrentTabIndex) return false;

            // Killing the running slide lets the new one start from wherever the group currently
            // is.
            transitionTween?.Kill();

            transitionTween = groupRectTransform.DOAnchorPosY(datingTabs[newTabIndex].FocusedPosY, transitionDuration)
                                               .SetEase(transitionEasing);

            datingTabs[CurrentTabIndex].DatingTab.Hide();
            datingTabs[newTabIndex].DatingTab.Show();

            CurrentTabIndex = newTabIndex;
            OnDisplayedTabChanged();

            if (TPSingleton<UILinker>.Exist())
            {
                // The popup is notified only if the UILinker singleton exists.
                TPSingleton<UILinker>.Instance.DatingPopup.TriggerOnPopupTabOpened(TPSingleton<UILinker>.Instance.DatingPopup, newTabIndex);
            }

            return true;
        }
    }
}
