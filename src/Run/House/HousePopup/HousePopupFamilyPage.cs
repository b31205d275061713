/*
 * Drives the family page of the house popup for one liveable. ChangeLiveable moves the event
 * subscriptions from the old liveable and its family to the new ones, and points the owner,
 * partner and child slots, their titles and the baby chance and toggle displays at the matching
 * slots. Family, marital, children and baby events then call Refresh or
 * DisplayExpectedBabyFeedback, so the page redraws itself while it is linked. Show and Hide toggle
 * the slots and add or remove the owner-slot villager handler. Next and previous clicks are only
 * re-raised as events, and subclasses hook CheckOnSovereignChanged and may override
 * CanDislayResourcesBar and Refresh.
 */
using Framework;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Couple.Affection;
using Kingdom.Run.Family;
using Kingdom.Run.House.Display;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Town;
using System;
using TMPro;
using TPLib.Localization;
using TPLib.Localization.Fonts;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupFamilyPage : DynamicLocalizedMonoBehaviour
    {
        /// <summary>
        /// Raised only through TriggerOnCanDisplayResourcesBarChanged, so a subclass that changes
        /// CanDislayResourcesBar can announce it. The empty default delegate lets Invoke run with
        /// no subscribers.
        /// </summary>
        public event Action OnCanDisplayResourcesBarChanged = () => { };
        public virtual bool CanDislayResourcesBar => true;
        public event Action OnNextHouseClick = () => { };
        public event Action OnPreviousHouseClick = () => { };
        public HousePopupSlot OwnerSlot => this.ownerSlot;
        public bool IsLiveableCastle { get; private set; }
        public ILiveable Liveable { get; private set; }



        public void ChangeLiveable(ILiveable newLiveable)
        {
            // Re-linking the same liveable returns early, so its handlers are never added twice.
            if(newLiveable == this.Liveable)
            {
                return;
            }

            if(this.Liveable != null)
            {
                this.Liveable.OnFamilyChanged -= this.ChangeEventAndRefresh;
                this.Liveable.OnThisLiveableChanged -= this.DisplayExpectedBabyFeedback;
                this.Liveable.OnLiveableSizeChanged -= this.DisplayExpectedBabyFeedback;
                this.CheckOnSovereignChanged(null);
            }
            if(newLiveable != null)
            {
                newLiveable.OnFamilyChanged += this.ChangeEventAndRefresh;
                newLiveable.OnThisLiveableChanged += this.DisplayExpectedBabyFeedback;
                newLiveable.OnLiveableSizeChanged += this.DisplayExpectedBabyFeedback;
            }

            // Derived from casting the new liveable to Castle, so a House or null leaves it false.
            // Refresh uses it to hide the change-house group.
            this.IsLiveableCastle = newLiveable as Castle;
            // Rewires the family events without redrawing. The page is redrawn by a later Refresh
            // call or by the family events themselves.
            this.ChangeFamilyEvent(newLiveable != null ? newLiveable.Family : null);
            this.expectBabyChancesDisplay.ChangeLiveable(newLiveable);
            this.enableBabiesToggleDisplay.ChangeLiveable(newLiveable);
            this.disableBabiesToggleDisplay.ChangeLiveable(newLiveable);
            VillagerSlot ownerSlot = newLiveable != null ? newLiveable.OwnerSlot as VillagerSlot : null;
            VillagerSlot partnerSlot = newLiveable != null ? newLiveable.PartnerSlot as VillagerSlot : null;
            OwnerSlot.ChangeVillagerSlot(ownerSlot);
            this.ownerSlotTitle.ChangeVillagerSlot(ownerSlot);
            this.partnerSlot.ChangeVillagerSlot(partnerSlot);
            this.partnerSlotTitle.ChangeVillagerSlot(partnerSlot);

            if(OwnerSlot.VillagerSlot != null && OwnerSlot.VillagerSlot.Villager != null)
            {
                this.CheckOnSovereignChanged(OwnerSlot.VillagerSlot.Villager);
            }

            // Child displays are matched to the liveable's child slots by index, so the new
            // liveable must have at least as many child slots as this array has entries. With a
            // null liveable every child display is cleared.
            for(int childSlotIndex = 0; childSlotIndex < this.childSlots.Length; ++childSlotIndex)
            {
                this.childSlots[childSlotIndex].ChangeVillagerSlot(newLiveable != null ? newLiveable.ChildSlots[childSlotIndex] as VillagerSlot : null);
            }

            // Stored last, so Liveable still names the old liveable while the sub-displays and
            // CheckOnSovereignChanged are being switched.
            this.Liveable = newLiveable;
        }
        public void Hide()
        {
            OwnerSlot.Hide();
            this.partnerSlot.Hide();
            for(int childSlotIndex = 0; childSlotIndex < this.childSlots.Length; ++childSlotIndex)
            {
                this.childSlots[childSlotIndex].Hide();
            }

            // Undoes the handler that Show adds. Show adds it again on every call, so Show and
            // Hide must alternate or the handler runs more than once.
            OwnerSlot.OnVillagerChanged -= this.CheckOnSovereignChanged;
        }
        public void OnNextClick()
        {
            this.OnNextHouseClick.Invoke();
        }
        public void OnPreviousClick()
        {
            this.OnPreviousHouseClick.Invoke();
        }
        /// <summary>
        /// Redraws every slot, then shows exactly one of the married and single groups: a family
        /// whose couple is married shows the married group, while no family or an unmarried couple
        /// shows the single group. Liveable must be set, because its Family is read without a null
        /// check.
        /// </summary>
        public virtual void Refresh()
        {
            OwnerSlot.Refresh();
            this.partnerSlot.Refresh();
            for(int childSlotIndex = 0; childSlotIndex < this.childSlots.Length; ++childSlotIndex)
            {
                this.childSlots[childSlotIndex].Refresh();
            }

            this.marriedFamilyCanvasGroup.Display(this.Liveable.Family != null && this.Liveable.Family.MarriedCouple.IsMarried());
            this.singleFamilyCanvasGroup.Display(this.Liveable.Family == null || !this.Liveable.Family.MarriedCouple.IsMarried());
            // The previous/next group needs another house to go to and is never shown for a
            // castle. For example, a road with one house hides it, and two or more houses show it.
            this.changeHouseCanvasGroup.Display(TownManager.Instance.Road.Houses.Count > 1 && !this.IsLiveableCastle);

            this.expectBabyChancesDisplay.Refresh();
            this.enableBabiesToggleDisplay.Refresh();
            this.disableBabiesToggleDisplay.Refresh();
            this.DisplayExpectedBabyFeedback();
            this.RefreshText();
        }
        public void Show()
        {
            OwnerSlot.Show();
            this.partnerSlot.Show();

            for(int childSlotIndex = 0; childSlotIndex < this.childSlots.Length; ++childSlotIndex)
            {
                this.childSlots[childSlotIndex].Show();
            }

            // While the page is shown, any villager change in the owner slot reaches
            // CheckOnSovereignChanged, not just the change made by ChangeLiveable.
            OwnerSlot.OnVillagerChanged += this.CheckOnSovereignChanged;

            this.simpleFontLocalizedParent?.RefreshChildren();
        }
        protected virtual void CheckOnSovereignChanged(Villager.Villager newSovereign)
        { }
        protected override void RefreshText()
        {
            this.familyTitle.text = House.GetHouseOwnerName(this.Liveable);
        }
        protected void TriggerOnCanDisplayResourcesBarChanged()
        {
            this.OnCanDisplayResourcesBarChanged.Invoke();
        }

        private void ChangeEventAndRefresh(Family.Family family)
        {
            this.ChangeFamilyEvent(family);
            this.Refresh();
        }
        /// <summary>
        /// previousFamily remembers which family holds these handlers, so the same set can be
        /// removed when the family changes or the liveable is cleared. A children change triggers
        /// both a full Refresh and the baby feedback.
        /// </summary>
        private void ChangeFamilyEvent(Family.Family family)
        {
            if(this.previousFamily != null)
            {
                previousFamily.OnThisFamilyChanged -= this.Refresh;
                previousFamily.MarriedCouple.OnMaritalSituationChanged -= this.Refresh;
                previousFamily.OnChildrenChanged -= this.Refresh;
                previousFamily.OnChildrenChanged -= this.DisplayExpectedBabyFeedback;
                previousFamily.OnBabyExpected -= this.DisplayExpectedBabyFeedback;
            }

            if(family != null)
            {
                family.OnThisFamilyChanged += this.Refresh;
                family.MarriedCouple.OnMaritalSituationChanged += this.Refresh;
                family.OnChildrenChanged += this.Refresh;
                family.OnChildrenChanged += this.DisplayExpectedBabyFeedback;
                family.OnBabyExpected += this.DisplayExpectedBabyFeedback;
            }

            // The affection tooltip is optional and receives null when there is no family.
            this.affectionTooltipDisplayer?.ChangeLinkedCouple(family?.MarriedCouple);

            this.previousFamily = family;
        }
        /// <summary>
        /// Shows the expected-baby marker on at most one child slot: the first slot that is empty
        /// and unlocked, and only when the liveable has a family whose owner is expecting or whose
        /// couple is married. The flag is cleared after the first match, so every later slot is
        /// hidden. For example, slots [occupied, empty, empty] with a married couple that is not
        /// expecting show the marker with false on the second slot and hide it on the other two.
        /// </summary>
        private void DisplayExpectedBabyFeedback()
        {
            if (this.Liveable == null)
            {
                return;
            }

            bool showBabyFeedback = this.Liveable.Family != null && (this.Liveable.OwnerSlot.Villager.TraitsOwner.IsExpectingABaby() || this.Liveable.Family.MarriedCouple.IsMarried());
            for(int childSlotIndex = 0; childSlotIndex < this.childSlots.Length; ++childSlotIndex)
            {
                if(showBabyFeedback && this.childSlots[childSlotIndex].VillagerSlot.Villager == null && !this.childSlots[childSlotIndex].LiveableSlot.IsLocked)
                {
                    // The argument tells whether the owner is already expecting, as opposed to the
                    // marker shown for a married couple alone.
                    this.childSlots[childSlotIndex].ShowExpectedBaby(this.Liveable.OwnerSlot.Villager.TraitsOwner.IsExpectingABaby());
                    showBabyFeedback = false;
                }
                else
                {
                    this.childSlots[childSlotIndex].HideExpectedBaby();
                }
            }
        }

        [SerializeField]
        private HousePopupSlot ownerSlot;
        [SerializeField]
        private HousePopupSlot partnerSlot;
        [SerializeField]
        private HousePopupChildSlot[] childSlots;
        [SerializeField]
        private TextMeshProUGUI familyTitle;
        [SerializeField]
        private HousePopupSlotTitle ownerSlotTitle;
        [SerializeField]
        private HousePopupSlotTitle partnerSlotTitle;
        [SerializeField]
        private ExpectBabyChancesDisplay expectBabyChancesDisplay;
        [SerializeField]
        private HouseEnableBabiesToggle enableBabiesToggleDisplay;
        [SerializeField]
        private HouseDisableBabiesToggle disableBabiesToggleDisplay;
        [SerializeField]
        private CanvasGroup changeHouseCanvasGroup;

        [SerializeField]
        private CanvasGroup marriedFamilyCanvasGroup;
        [SerializeField]
        private CanvasGroup singleFamilyCanvasGroup;

        [SerializeField]
        private AffectionTooltipDisplayer affectionTooltipDisplayer;

        [SerializeField]
        private SimpleFontLocalizedParent simpleFontLocalizedParent;

        /// <summary>
        /// The family these handlers were added to, kept separately so they are removed from that
        /// exact family.
        /// </summary>
        private Family.Family previousFamily;
    }
}
