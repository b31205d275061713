/*
 * Shows villager portraits in pages of portraitsInPageCount, with several pages visible at once
 * and a scroll bar, arrows, mouse wheel and dots to move between page steps. FillPortraits lays
 * out the villagers for the current step, sizes the scroll bar and raises OnVillagersChanged.
 * Paging calls only update CurrentPageStep, the bar and the events; the portraits shown change
 * only when FillPortraits runs again. prevCurrentPageStep tracks the last reported step so scroll
 * bar refreshes raise OnScrollChanged only on a real change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class ScrollViewVillagerPortrait : SerializedMonoBehaviour, IScrollHandler
    {
        [SerializeField]
        private int portraitsInPageCount = 5;
        [SerializeField]
        private int simultaneousDisplayedPage = 2;
        [SerializeField]
        private int portraitsForcedDisplayedAmount = 6;
        [SerializeField]
        private List<IVillagerPortraitPanelContainer> portraits;
        [SerializeField]
        private Scrollbar portraitsBar;
        [SerializeField]
        private Button negativeArrow;
        [SerializeField]
        private Button positiveArrow;
        [SerializeField]
        private ScrollViewDotPageDisplayer[] dots;
        [SerializeField]
        private bool autoHideArrows = true;
        [SerializeField]
        private bool isScrollable;

        List<Villager> selectedVillagers = new List<Villager>();
        List<IVillagerPortraitPanelContainer> usedPortraits = new List<IVillagerPortraitPanelContainer>();
        int prevCurrentPageStep = 0;

        public int CurrentPageStep { get; set; }
        /// <summary>
        /// Clamped to what fits on screen; with the defaults, 6 lies within 0 to 2 × 5 = 10.
        /// </summary>
        public int PortraitsForcedDisplayedAmount => Mathf.Clamp(portraitsForcedDisplayedAmount, 0, simultaneousDisplayedPage * portraitsInPageCount);

        public int AvailablePages => Mathf.CeilToInt((float)selectedVillagers.Count / (float)portraitsInPageCount);

        public bool CanShowDots { get; private set; }

        /// <summary>
        /// Steps advance one page at a time, so the last step starts simultaneousDisplayedPage
        /// pages before the end; e.g. 3 pages with 2 visible give steps 0 and 1.
        /// </summary>
        public int MaxPageStep => Mathf.Max(AvailablePages - simultaneousDisplayedPage, 0);

        /// <summary>
        /// Max with 1 avoids dividing by zero when the bar has no steps.
        /// </summary>
        public float StepSize => 1f / Mathf.Max(portraitsBar.numberOfSteps, 1);

        public List<IVillagerPortraitPanelContainer> UsedPortraits => usedPortraits;

        public event Action OnScrollChanged = () => { };
        public event Action OnBottomButtonChanged = () => { };
        public event Action OnTopButtonChanged = () => { };
        public event Action OnCurrentPageStepChanged = () => { };
        public event Action OnVillagersChanged = () => { };

        public void OnScrollChangedRefresh()
        {
            // E.g. with 2 steps StepSize is 0.5, so a bar value of 0.75 maps to floor(1.5) = 1.
            CurrentPageStep = Mathf.Clamp(Mathf.FloorToInt(portraitsBar.value / StepSize), 0, MaxPageStep);

            if (prevCurrentPageStep != CurrentPageStep)
            {
                prevCurrentPageStep = CurrentPageStep;
                OnScrollChanged?.Invoke();
            }
        }

        public void OnScrollNegButtonClick()
        {
            CurrentPageStep = Mathf.Clamp(CurrentPageStep - 1, 0, MaxPageStep);
            AdaptScrollBar();
            OnBottomButtonChanged?.Invoke();
        }

        public void OnScrollPositiveButtonClick()
        {
            CurrentPageStep = Mathf.Clamp(CurrentPageStep + 1, 0, MaxPageStep);
            AdaptScrollBar();
            OnTopButtonChanged?.Invoke();
        }

        /// <summary>
        /// Appends nulls to the caller's list up to the forced amount and keeps that list; e.g. 4
        /// villagers with a forced amount of 6 become 6 entries, 2 pages, 1 bar step and
        /// MaxPageStep 0.
        /// </summary>
        public void FillPortraits(List<Villager> villagers)
        {
            usedPortraits.Clear();

            int missingPortraits = PortraitsForcedDisplayedAmount - villagers.Count;
            if (missingPortraits > 0)
            {
                for (int i = 0; i < missingPortraits; i++)
                {
                    villagers.Add(null);
                }
            }

            selectedVillagers = villagers;
            portraitsBar.numberOfSteps = AvailablePages - (simultaneousDisplayedPage - 1);
            portraitsBar.size = 1f / portraitsBar.numberOfSteps;
            prevCurrentPageStep = CurrentPageStep;
            CurrentPageStep = Mathf.Clamp(CurrentPageStep, 0, MaxPageStep);
            if (prevCurrentPageStep != CurrentPageStep)
                OnCurrentPageStepChanged?.Invoke();

            // A negative step count happens when no entries exist, leaving AvailablePages at 0.
            if (portraitsBar.numberOfSteps < 0 || CurrentPageStep == 0)
                portraitsBar.value = 0f;

            CanShowDots = false;
            for (int i = 0; i < portraits.Count; i++)
            {
                // Each slot index is offset from the first entry of the current step, so slots
                // past one page show the following pages.
                int currentVillagerIndex = (CurrentPageStep * portraitsInPageCount) + i;
                bool currentVillagerIndexAvailable = currentVillagerIndex < villagers.Count;
                // Padding nulls do not count, so dots show only when a real villager is on screen.
                CanShowDots |= currentVillagerIndexAvailable && villagers[currentVillagerIndex] != null;

                portraits[i].GameObject.SetActive(currentVillagerIndexAvailable);
                portraits[i].ChangeVillager(currentVillagerIndexAvailable ? villagers[currentVillagerIndex] : null);
                if (currentVillagerIndexAvailable)
                {
                    usedPortraits.Add(portraits[i]);
                    portraits[i].Show();
                }
            }
            OnVillagersChanged?.Invoke();

            if (autoHideArrows)
            {
                positiveArrow?.gameObject.SetActive(CurrentPageStep != MaxPageStep);
                negativeArrow?.gameObject.SetActive(CurrentPageStep != 0);
            }
        }

        public void TriggerOnScrollChanged()
        {
            OnScrollChanged?.Invoke();
        }

        public void UpdateScrollBar()
        {
            AdaptScrollBar();
        }

        public void HidePortraits()
        {
            foreach (IVillagerPortraitPanelContainer item in usedPortraits)
            {
                item.Hide();
            }
        }

        public void OnScroll(PointerEventData eventData)
        {
            if (!isScrollable) return;

            // Normalizing means only a purely vertical scroll gives exactly 1 or -1; scrolling
            // down moves forward and any diagonal scroll is ignored.
            float scrollDelta = eventData.scrollDelta.normalized.y;

            switch (scrollDelta)
            {
                case -1f:
                    OnScrollPositiveButtonClick();
                    break;
                case 1f:
                    OnScrollNegButtonClick();
                    break;
                default:
                    break;
            }
        }

        void AdaptScrollBar()
        {
            if (portraitsBar.numberOfSteps > 1)
            {
                // Places the value at the middle of the step's band so OnScrollChangedRefresh
                // floors back to the same step; e.g. 4 steps at step 2 give 0.5 + 0.125 = 0.625,
                // and 0.625 / 0.25 = 2.5 floors to 2.
                portraitsBar.SetValueWithoutNotify((float)CurrentPageStep / (float)portraitsBar.numberOfSteps + (StepSize / 2f));
            }
            else
            {
                CurrentPageStep = 0;
                portraitsBar.SetValueWithoutNotify(0f);
            }
            // Syncing here stops the next bar refresh from reporting this move as a new change.
            prevCurrentPageStep = CurrentPageStep;
        }

        void Awake()
        {
            if (dots != null)
            {
                for (int i = 0; i < dots.Length; i++)
                {
                    dots[i].AssignPageIndex(i, this);
                }
            }

            if (negativeArrow != null)
                negativeArrow.onClick.AddListener(OnScrollNegButtonClick);
            if (positiveArrow != null)
                positiveArrow.onClick.AddListener(OnScrollPositiveButtonClick);
        }
    }
}
