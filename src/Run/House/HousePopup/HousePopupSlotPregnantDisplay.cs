/*
 * Shows the due-date counter of an expecting-baby trait on a house slot. The linked trait's
 * day-change event redraws the counter, and its removal event hides the canvas. Display shows or
 * hides the counter, and showing also redraws the count.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Villager.Trait;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupSlotPregnantDisplay : DynamicLocalizedMonoBehaviour
    {
        public bool IsDisplayed => this.pregnantDisplayCanvas.enabled;

        public void ChangeLinkedTrait(Trait newTrait)
        {
            // Re-linking the same trait returns early, so its handlers are not added twice.
            if(newTrait == this.expectingBabyTrait)
            {
                return;
            }

            if(this.expectingBabyTrait != null)
            {
                this.expectingBabyTrait.OnRemainingDaysChanged -= this.RefreshDueDateDisplay;
                this.expectingBabyTrait.OnRemoved -= this.Hide;
            }

            if(newTrait != null)
            {
                newTrait.OnRemainingDaysChanged += this.RefreshDueDateDisplay;
                newTrait.OnRemoved += this.Hide;
            }

            this.expectingBabyTrait = newTrait;
        }
        /// <summary>
        /// Calling this with no argument hides the display.
        /// </summary>
        public void Display(bool show = false)
        {
            if(show)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Both trait handlers are removed here.
            if(this.expectingBabyTrait != null)
            {
                this.expectingBabyTrait.OnRemainingDaysChanged -= this.RefreshDueDateDisplay;
                this.expectingBabyTrait.OnRemoved -= this.Hide;
            }
        }


        protected override void RefreshText()
        {
            this.RefreshDueDateDisplay();
        }
        private void Hide()
        {
            this.pregnantDisplayCanvas.enabled = false;
        }
        private void RefreshDueDateDisplay()
        {
            // With no linked trait the texts are left as they were.
            if(this.expectingBabyTrait == null)
            {
                return;
            }

            // Splits the remaining days into 30-day months plus leftover days. For example, 75
            // days show 15 in the days text and 2 months, while 20 days show 20 days with the
            // months group hidden.
            int remainingMonth = this.expectingBabyTrait.RemainingDays % 30;
            // Invariant culture keeps the digits independent of the player's locale.
            this.dueDateDaysCount.text = remainingMonth.ToString(CultureInfo.InvariantCulture);

            remainingMonth = Mathf.FloorToInt(this.expectingBabyTrait.RemainingDays / 30f);
            // The months group shows from 30 days on, and its count text is set whenever it shows.
            this.dueDateMonthsParent.SetActive(remainingMonth >= 1);

            if(remainingMonth >= 1)
            {
                this.dueDateMonthsCount.text = remainingMonth.ToString(CultureInfo.InvariantCulture);
            }
        }
        private void Show()
        {
            this.pregnantDisplayCanvas.enabled = true;

            this.RefreshDueDateDisplay();
        }

        [SerializeField]
        private TMP_Text dueDateDaysCount;
        [SerializeField]
        private TMP_Text dueDateMonthsCount;
        [SerializeField]
        private GameObject dueDateMonthsParent;
        [SerializeField]
        private Canvas pregnantDisplayCanvas;

        private Trait expectingBabyTrait;
    }
}
