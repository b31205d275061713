/*
 * Tutorial focus on the dating popup that checks which tab is open and, for the single tab,
 * whether a single villager has been submitted. Two flags feed the additional condition.
 * isOnCorrectTab is set when the popup reports a tab opening, and isOnCorrectMiniTab is read from
 * DatingSpace's single space. Tab openings and the single space's submitted-changed event both run
 * the same sequence: refresh the mini-tab flag, recompute the condition, then check focus. The
 * submitted event is hooked only if DatingSpace and its single space exist when SubscribeEvents
 * runs.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {

    using System;
    using System.Text;
    using Kingdom.Application.Generic;
    using Kingdom.Application.Generic.Popup;
    using Kingdom.Run.Couple.DatingPopup;
    using UnityEngine;
    using Kingdom.Run.Couple;

    public class TutorialDatingPopupFocus : TutorialPopupWithTabsFocus {

        [SerializeField]
        [Tooltip("true -> we are on gender & origin selection, false -> we are on character selection")]
        private bool isGenderAndOriginSingleTab = false;

        /// <summary>
        /// Whether the last tab opened on the focused popup matches SelectedTabIndex. Any tab
        /// counts when SelectedTabIndex is negative.
        /// </summary>
        private bool isOnCorrectTab;
        /// <summary>
        /// True when the single villager's submitted state equals isGenderAndOriginSingleTab. It is
        /// consulted only for the single tab.
        /// </summary>
        private bool isOnCorrectMiniTab;

        public override string FocusInfoText {
            get {
                StringBuilder triggerText = new StringBuilder($"<b>Dating</b> popup opened");
                switch (this.SelectedTabIndex) {
                    // For the single tab, the summary also names the required mini-tab, chosen by
                    // isGenderAndOriginSingleTab.
                    case DatingPopupTabsGroup.Constants.SingleTabIndex: {
                        triggerText.Append($" in <b>single</b> tab");
                        if (this.isGenderAndOriginSingleTab) {
                            triggerText.Append($" on gender & origin selection");
                        } else {
                            triggerText.Append($" on character selection");
                        }
                        break;
                    }
                    case DatingPopupTabsGroup.Constants.MeetingTabIndex: {
                        triggerText.Append($" in <b>meeting</b> tab");
                        break;
                    }
                    case DatingPopupTabsGroup.Constants.DatingTabIndex: {
                        triggerText.Append($" in <b>dating</b> tab");
                        break;
                    }
                    default:
                        break;
                }
                return triggerText.ToString();
            }
        }

        public override string SelectedTabIndexTooltipText => $"0 -> Single Tab, 1 -> Meeting tab, 2 -> Dating tab";

        public override void SubscribeEvents() {
            base.SubscribeEvents();
            // If DatingSpace is missing at this point, the event is never hooked. Mini-tab changes
            // are then only noticed on the next tab opening.
            if (DatingSpace.Exist() && DatingSpace.Instance.SingleSpace != null) {
                DatingSpace.Instance.SingleSpace.OnSubmittedChanged += this.CheckSingleVillagerSubmitted;
            }
        }

        public override void UnSubscribeEvents() {
            base.UnSubscribeEvents();
            if (DatingSpace.Exist() && DatingSpace.Instance.SingleSpace != null) {
                DatingSpace.Instance.SingleSpace.OnSubmittedChanged -= this.CheckSingleVillagerSubmitted;
            }  
        }

        protected override void CheckPopupTabOpened(Popup popupRef, int tabIndex) {
            DatingPopup popup = popupRef as DatingPopup;
            if (popup == null) return;
            // Reset so that a non-matching tab clears an earlier match.
            this.isOnCorrectTab = false;
            if (this.FocusedPopup == popup) {
                if (this.SelectedTabIndex == tabIndex || this.SelectedTabIndex < 0) {
                    this.isOnCorrectTab = true;                  
                }
            }
            // The mini-tab flag is refreshed before the condition is computed, because
            // ComputeAdditionConditionFulfilled reads it.
            this.RefreshSingleTabMiniTab();
            this.ComputeAdditionConditionFulfilled();
            this.CheckFocusChanged();
        }

        protected void CheckSingleVillagerSubmitted() {
            this.RefreshSingleTabMiniTab();
			this.ComputeAdditionConditionFulfilled();
			this.CheckFocusChanged();
        }

		protected void ComputeAdditionConditionFulfilled() {
            // On the single tab both flags must hold. For example, with isGenderAndOriginSingleTab
            // true, the condition is met only when the single tab is open and
            // IsSingleVillagerSubmitted is true. Other tabs use the tab match alone.
            if (this.SelectedTabIndex == DatingPopupTabsGroup.Constants.SingleTabIndex) {
                this.AdditionalConditionFulfilled = this.isOnCorrectTab && this.isOnCorrectMiniTab;
            } else {
                this.AdditionalConditionFulfilled = this.isOnCorrectTab;
            }
        }

        protected override void InitFocusable() {
            this.FocusedPopup = UILinker.Exist() ? UILinker.Instance.DatingPopup : null;
            this.Focusable = this.FocusedPopup;

            // Both flags start false, so the condition starts false until a tab event arrives.
            this.isOnCorrectTab = false;
            this.isOnCorrectMiniTab = false;
            this.ComputeAdditionConditionFulfilled();
        }

        private void RefreshSingleTabMiniTab() {
            // Reads DatingSpace.Instance.SingleSpace directly, so both must exist whenever a tab
            // opens or the submitted event fires.
            this.isOnCorrectMiniTab = (DatingSpace.Instance.SingleSpace.IsSingleVillagerSubmitted == this.isGenderAndOriginSingleTab);
        }
    }
}
