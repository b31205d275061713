/*
 * A tooltip for an occupied child slot whose description is formatted with the mentoring minimum
 * age. SetContent moves the villager-changed subscription to the new slot. A villager change while
 * the tooltip is shown either refreshes it or hides it when the slot became empty. A localization
 * change refreshes the tooltip while it has follow data.
 */
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Slot;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupChildSlotTooltip : TooltipBase
    {
        [SerializeField] private TextMeshProUGUI descriptionText;

        public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;
        public VillagerSlot LinkedVillagerSlot { get; private set; }

        private int mentoringMinimumAge;

        public void SetContent(VillagerSlot newVillagerSlot, int newMentoringMinimumAge)
        {
            // Unsubscribes from the previous slot so that only the current slot drives refreshes.
            if (LinkedVillagerSlot != null)
            {
                LinkedVillagerSlot.OnVillagerChanged -= RefreshOnVillagerChanged;
            }

            LinkedVillagerSlot = newVillagerSlot;
            mentoringMinimumAge = newMentoringMinimumAge;

            if (LinkedVillagerSlot != null)
            {
                LinkedVillagerSlot.OnVillagerChanged += RefreshOnVillagerChanged;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Paired with the removal in OnDestroy.
            Localizer.onLocalize += RefreshTextAndMove;
        }

        protected override bool CanBeDisplayed()
        {
            return LinkedVillagerSlot != null && LinkedVillagerSlot.Villager != null;
        }

        protected override void RefreshContent()
        {
            RefreshText();
        }

        private void OnDestroy()
        {
            Localizer.onLocalize -= RefreshTextAndMove;
        }

        private void RefreshText()
        {
            if (LinkedVillagerSlot == null)
                return;

            descriptionText.text = Localizer.Format("HouseSlot_ChildSlotTooltip_Description", mentoringMinimumAge);
        }

        private void RefreshTextAndMove()
        {
            if (DirectedFollowElement.CurrentFollowDatas != null)
                Refresh();
        }

        private void RefreshOnVillagerChanged(Villager.Villager newVillager)
        {
            // The change is ignored when the tooltip is not displayed.
            if (LinkedVillagerSlot != null && Displayed)
            {
                if (CanBeDisplayed())
                    RefreshContent();
                else
                    Hide();
            }
        }
    }
}
