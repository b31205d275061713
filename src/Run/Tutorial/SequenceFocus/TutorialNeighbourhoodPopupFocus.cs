/*
 * Tutorial focus on the neighbourhood popup from UILinker, optionally limited to one tab. Each tab
 * opening reported to CheckPopupTabOpened clears the additional condition. It sets the condition
 * again only when the popup is the focused one and the tab matches, then runs the focus check.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {
    using System.Text;
    using Kingdom.Application.Generic;
    using Kingdom.Application.Generic.Popup;
    using Kingdom.Run.Neighbourhood;
    using Kingdom.Run.Neighbourhood.NeighbourhoodPopup;
    using UnityEngine;

    public class TutorialNeighbourhoodPopupFocus : TutorialPopupWithTabsFocus {
        public override string FocusInfoText {
            get {
                StringBuilder triggerText = new StringBuilder($"<b>Neighbourhood</b> popup opened");
                // 0 names recruitment and 1 names trading. Any other value, including -1, adds no
                // tab text.
                switch (this.SelectedTabIndex) {
                    case 0: {
                            triggerText.Append($" in <b>recruitment</b> tab");
                            break;
                        }
                    case 1: {
                            triggerText.Append($" in <b>trading</b> tab");
                            break;
                        }
                    default:
                        break;
                }
                return triggerText.ToString();
            }
        }

        public override string SelectedTabIndexTooltipText => $"0 -> Recruitment Tab, 1 -> trading";

        protected override void CheckPopupTabOpened(Popup popupRef, int tabIndex) {
            NeighbourhoodPopup popup = popupRef as NeighbourhoodPopup;
            if (popup == null) return;
            // Cleared first, so a wrong tab or another popup instance leaves the condition false.
            this.AdditionalConditionFulfilled = false;
            if (this.FocusedPopup == popup) {
                // A negative SelectedTabIndex accepts any tab. For example, 0 matches only when
                // the recruitment tab index 0 opens.
                if (this.SelectedTabIndex == tabIndex || this.SelectedTabIndex < 0) {
                    this.AdditionalConditionFulfilled = true;
                }
            }
            this.CheckFocusChanged();
        }

        protected override void InitFocusable() {
            this.FocusedPopup = UILinker.Exist() ? UILinker.Instance.NeighbourhoodPopup : null;
            this.Focusable = this.FocusedPopup;
            // Stays false until the first matching tab opening.
            this.AdditionalConditionFulfilled = false;
        }
    }
}
