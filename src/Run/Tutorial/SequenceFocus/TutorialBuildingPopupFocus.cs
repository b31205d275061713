/*
 * Tutorial focus on the building popup from UILinker, optionally limited to one tab and to a set
 * of building assets. When a popup tab opens, CheckPopupTabOpened recomputes the additional
 * condition from the popup's linked building id and the selected tab index. It then runs
 * CheckFocusChanged, which raises the focus event. FocusInfoText builds the editor summary from
 * the tab choice and from GetBuildingsInfoText. Subclasses override GetBuildingsInfoText and
 * IsCorrectBuilding to narrow the building filter.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {
    using System.Text;
    using Kingdom.Application.Generic;
    using Kingdom.Application.Generic.Popup;
    using Kingdom.Run.Family;
    using Kingdom.Run.House.HousePopup;
    using UnityEngine;
    using Kingdom.Run.House;
    using Kingdom.Run.Building;
    using Kingdom.Run.Building.BuildingPopup;

    public class TutorialBuildingPopupFocus : TutorialPopupWithTabsFocus {
        [SerializeField]
        private Building[] buildings;
        /// <summary>
        /// A null or empty array means IsCorrectBuilding accepts any building.
        /// </summary>
        public Building[] Buildings { get { return this.buildings; } }

        public override string FocusInfoText {
            get {
                StringBuilder triggerText = new StringBuilder($"<b>Building</b> popup opened");
                // 0 and 1 name specific tabs and -1 means any tab. Any other value adds no tab
                // text.
                switch (this.SelectedTabIndex) {
                    case 0: {
                            triggerText.Append($" in <b>production</b> tab");
                            break;
                        }
                    case 1: {
                            triggerText.Append($" in <b>mentoring</b> tab");
                            break;
                        }
                    case -1: {
                            triggerText.Append($" in <b>any</b> tab");
                            break;
                        }
                    default:
                        break;
                }
                triggerText.Append(this.GetBuildingsInfoText());
                return triggerText.ToString();
            }
        }

        public override string SelectedTabIndexTooltipText => $"0 -> Production Tab, 1 -> mentoring";

        protected override void CheckFocusChanged() {
            bool newFocusState = this.ComputeIsFocused();
            // Raises the event whenever the state changes, and again on every check while focused.
            // Listeners therefore receive repeated true notifications, for example on each tab
            // switch that still matches, but only one false per transition.
            if (this.CurrentlyFocused != newFocusState || newFocusState) {
                this.CurrentlyFocused = newFocusState;
                this.TriggerFocusChanged(this.CurrentlyFocused);
            }
        }

        protected override void CheckPopupTabOpened(Popup popupRef, int tabIndex) {
            BuildingPopup popup = popupRef as BuildingPopup;
            if (popup == null) return;
            // The condition is reset first, so another popup, another building or a wrong tab
            // leaves it false.
            this.AdditionalConditionFulfilled = false;
            if (this.FocusedPopup == popup && this.IsCorrectBuilding(popup.LinkedBuilding.Id)) {
                // A negative SelectedTabIndex accepts any tab. For example, with SelectedTabIndex
                // 1, only tabIndex 1 sets the condition.
                if (this.SelectedTabIndex == tabIndex || this.SelectedTabIndex < 0) {
                    this.AdditionalConditionFulfilled = true;
                }
            }
            this.CheckFocusChanged();
        }

        protected virtual string GetBuildingsInfoText() {
            // The empty or null case reads as "any building", which agrees with IsCorrectBuilding.
            if (this.buildings == null || this.buildings.Length == 0) {
                return $" for <b>any</b> building";
            }

            StringBuilder buildingsText = new StringBuilder($" for the buildings: ");
            string separator = ", ";
            for (int i = 0; i < this.buildings.Length; i++) {
                buildingsText.Append($"<b>{this.buildings[i]?.Id}</b>" + separator);
            }
            // remove last coma
            buildingsText.Remove(buildingsText.Length - separator.Length, separator.Length);
            return buildingsText.ToString();
        }

        protected override void InitFocusable() {
            this.FocusedPopup = UILinker.Exist() ? UILinker.Instance.BuildingPopup : null;
            this.Focusable = this.FocusedPopup;
            // The condition stays false until a matching tab-opened call arrives.
            this.AdditionalConditionFulfilled = false;
        }

        protected virtual bool IsCorrectBuilding(string buildingId) {
            // A null or empty list accepts every id. Otherwise the id must equal the Id of one
            // configured building.
            if (this.buildings == null) {
                return true;
            }

            if (this.buildings != null) {
                if (this.buildings.Length == 0) {
                    return true;
                }
                for (int i = 0; i < this.buildings.Length; i++) {
                    if (this.buildings[i].Id == buildingId) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
