/*
 * A child slot in the house popup that switches between a pregnancy display, an expect-baby button
 * and the base lock/unlock groups. Both groups are suppressed while the pregnancy display is
 * shown. ShowExpectedBaby and HideExpectedBaby therefore update that display before refreshing the
 * groups, then set the button.
 */
using Framework;
using TPLib.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupChildSlot : HousePopupSlot
    {
        [SerializeField] private CanvasGroup slotFullCanvasGroup;
        [SerializeField] private CanvasGroup expectBabyButtonCanvasGroup;
        [SerializeField] private HousePopupSlotPregnantDisplay housePopupSlotPregnantDisplay;

        [SerializeField] private TextMeshProUGUI emptySlotTitle;

        [SerializeField] private HouseExpectBabyButton expectBabyButtonDisplay;

        [SerializeField] private Image slotBorderImg;

        public CanvasGroup SlotFullCanvasGroup => slotFullCanvasGroup;
        /// <summary>
        /// The lock group is hidden while the pregnancy display is shown, and the same holds for
        /// the unlock group below.
        /// </summary>
        protected override bool CanDisplayLockGroup => base.CanDisplayLockGroup && (housePopupSlotPregnantDisplay == null || !housePopupSlotPregnantDisplay.IsDisplayed);

        protected override bool CanDisplayUnlockGroup => base.CanDisplayUnlockGroup && (housePopupSlotPregnantDisplay == null || !housePopupSlotPregnantDisplay.IsDisplayed);

        protected virtual bool CanDisplaySlotBorder => slotBorderImg != null;

        public Image SlotBorderImg => slotBorderImg;

        public void ShowExpectedBaby(bool showExpectBabyTimerDisplay)
        {
            // The pregnancy display is only used when the house owner exists. It shows the owner's
            // expecting-baby trait, or no trait when the timer is off.
            if (housePopupSlotPregnantDisplay != null && LiveableSlot.Liveable.OwnerSlot.Villager != null)
            {
                housePopupSlotPregnantDisplay.Display(showExpectBabyTimerDisplay);
                housePopupSlotPregnantDisplay.ChangeLinkedTrait(showExpectBabyTimerDisplay ? LiveableSlot.Liveable.OwnerSlot.Villager.TraitsOwner.GetExpectingBabyTrait() : null);
            }

            // This must follow the display change, since the group conditions read IsDisplayed.
            RefreshUnlockGroupDisplay();
            RefreshLockGroupDisplay();
            
            
            if(expectBabyButtonCanvasGroup != null && expectBabyButtonDisplay != null)
            {
                // The button is given the liveable only while the timer is not shown, and made
                // visible only if the unlock group may show.
                expectBabyButtonDisplay.ChangeLiveable(showExpectBabyTimerDisplay ? null : LiveableSlot.Liveable);
                
                if (CanDisplayUnlockGroup && !showExpectBabyTimerDisplay)
                {
                    expectBabyButtonCanvasGroup.Display(true);
                    expectBabyButtonDisplay.Refresh();
                }
            }
        }

        public void HideExpectedBaby()
        {
            if (housePopupSlotPregnantDisplay != null)
            {
                housePopupSlotPregnantDisplay.Display(false);
                housePopupSlotPregnantDisplay.ChangeLinkedTrait(null);
            }

            RefreshUnlockGroupDisplay();
            RefreshLockGroupDisplay();

            // The button is hidden only when the unlock group is allowed to display.
            if (CanDisplayUnlockGroup && expectBabyButtonCanvasGroup != null)
            {
                expectBabyButtonCanvasGroup.Display(false);
            }
            
            if(expectBabyButtonDisplay != null)
            {
                expectBabyButtonDisplay.ChangeLiveable(null);
            }
        }

        protected override void RefreshUnlockGroupDisplay()
        {
            base.RefreshUnlockGroupDisplay();

            if (slotFullCanvasGroup != null)
            {
                slotFullCanvasGroup.Display(LiveableSlot.Villager != null);
            }
            
            if(LiveableSlot.Villager == null && emptySlotTitle != null)
            {
                // The wait title for an empty slot depends on whether the house family's couple is
                // married.
                emptySlotTitle.text = Localizer.Get(LiveableSlot.Liveable.Family != null && LiveableSlot.Liveable.Family.MarriedCouple.IsMarried() ? "HousePopup_ChildSlot_Wait_Title" : "HousePopup_ChildSlot_Wait_Title_Single");
            }

            if (CanDisplaySlotBorder)
            {
                // The border is enabled only for an occupied slot.
                slotBorderImg.enabled = LiveableSlot.Villager != null && CanDisplaySlotBorder;
            }
        }
    }
}
