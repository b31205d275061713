/*
 * Tutorial focus on the house popup from UILinker. It can require the popup to show the castle
 * rather than a regular house, and it can require the owner to be married or single.
 * CheckFocusChanged recomputes the additional condition and then hands off to the base check. It
 * runs again when the castle's family changes or when a house reports a detailed change. Which
 * event is hooked depends on isCastle; the castle event is hooked only when the couple/single
 * check is on and TownManager exists.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {
    using System.Text;
    using Kingdom.Application.Generic;
    using Kingdom.Run.Family;
    using Kingdom.Run.House.HousePopup;
    using UnityEngine;
    using Kingdom.Run.House;
    using Kingdom.Run.Town;

    public class TutorialHousePopupFocus : TutorialSequenceFocus {

        [SerializeField]
        [Tooltip("If true, house needs to be a castle, if false => classic house")]
        private bool isCastle;

        [SerializeField]
        [Tooltip("If true, must match the condition is couple or single, if false => condition doesn't matter")]
        private bool checkIfCoupleOrSingle;

        [SerializeField]
        [Tooltip("Just used if checkIfCoupleOrSingle is true, if true -> condition is couple, if false -> condition is single")]
        private bool mustBeACouple = true;

        public override string FocusInfoText {
            get {
                StringBuilder triggerText = new StringBuilder();
                if (this.isCastle) {
                    triggerText.Append($"<b>Royal apartments</b> popup opened");
                } else {
                    triggerText.Append($"<b>House</b> popup opened");
                }
                if (this.checkIfCoupleOrSingle) {
                    if (this.mustBeACouple) {
                        triggerText.Append($" and the owner must be <b>married</b>");
                    } else {
                        triggerText.Append($" and the owner must be <b>single</b>");
                    }
                }
                return triggerText.ToString();
            }
        }

        /// <summary>
        /// Set by InitFocusable and also used as the Focusable, so both refer to the same popup.
        /// </summary>
        public HousePopup HousePopup { get; protected set; }

        public override void SubscribeEvents() {
            base.SubscribeEvents();
            if (this.isCastle) {
                if (this.checkIfCoupleOrSingle && TownManager.Exist()) {
                    TownManager.Instance.BuildingOwner.Castle.OnFamilyChanged += this.CheckFamilyChanged;
                }
            } else {
                // In non-castle mode, any house's detailed-change event triggers a recheck,
                // whether or not checkIfCoupleOrSingle is set.
                House.OnDetailedHouseChanged += this.CheckHouseFamilyChanged;
            }
        }

        public override void UnSubscribeEvents() {
            base.UnSubscribeEvents();
            if (this.isCastle) {
                if (this.checkIfCoupleOrSingle && TownManager.Exist()) {
                    TownManager.Instance.BuildingOwner.Castle.OnFamilyChanged -= this.CheckFamilyChanged;
                }
            } else {
                House.OnDetailedHouseChanged -= this.CheckHouseFamilyChanged;
            }
        }

		protected void CheckFamilyChanged(Family newFamily) {
			this.CheckFocusChanged();
        }

		protected override void CheckFocusChanged() {
			this.AdditionalConditionFulfilled = false;
			// Castle match first: isCastle must equal the popup's IsLiveableCastle. HousePopup
			// must already be set by InitFocusable when this runs.
			if (this.isCastle == this.HousePopup.IsLiveableCastle) {
				this.AdditionalConditionFulfilled = true;	
			}
			// The family check runs only after a castle match and replaces the result. A missing
			// owner or family leaves it false.
			if (this.AdditionalConditionFulfilled && this.checkIfCoupleOrSingle) {
				bool isConditionOk = false;
				if (this.HousePopup != null) {
					if (this.HousePopup.Liveable?.OwnerSlot.Villager != null && this.HousePopup.Liveable.OwnerSlot.Villager.Family != null) {
						// Example: with mustBeACouple false and an unmarried owner, false equals
						// false, so the condition holds.
						isConditionOk = (this.mustBeACouple == this.HousePopup.Liveable.OwnerSlot.Villager.Family.MarriedCouple.IsMarried());
                    }
                }
                this.AdditionalConditionFulfilled = isConditionOk;
			}
			// The base check runs last, so it sees the freshly computed condition.
			base.CheckFocusChanged();
		}

		protected void CheckHouseFamilyChanged(House houseTarget) {
			this.CheckFocusChanged();
        }

        protected override void InitFocusable() {
            this.HousePopup = UILinker.Exist() ? UILinker.Instance.HousePopup : null;
			this.Focusable = this.HousePopup;
			// Starts false until the first recompute.
			this.AdditionalConditionFulfilled = false;
        }
    }
}
