/*
 * Shows how long remains until the next reroll or the next recruitment, split into year, month and
 * day counters under a matching title. Recruitment availability chooses the value: while
 * recruitment is available it shows the new-proposal timer with the reroll title, otherwise the
 * recruitment cooldown with the recruitment title. The box refreshes when availability changes and
 * when the language changes through RefreshText; the daily timer update only runs between Show and
 * Hide, which toggle the displayed flag.
 */
using System;
using Kingdom.Application.Localisation;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupRecruitmentCooldownBox : DynamicLocalizedMonoBehaviour
    {
        #region Exposed variables
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private NeighbourhoodPopupCooldownTime daysCooldown;
        [SerializeField] private NeighbourhoodPopupCooldownTime monthsCooldown;
        [SerializeField] private NeighbourhoodPopupCooldownTime yearsCooldown;
        #endregion

        /// <summary>
        /// Set by Show and cleared by Hide; gates the timer update sent by the time manager as days
        /// pass.
        /// </summary>
        private bool displayed;

        public void Refresh()
        {
            RefreshCooldownTitle();
            RefreshCooldownTimer();
        }

        public void Show()
        {
            displayed = true;
        }

        public void Hide()
        {
            displayed = false;
        }

        public void RefreshCooldownTimer()
        {
            float cooldownTime = 0f;
            if (TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable)
            {
                cooldownTime = TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.NewProposalTimer;
            }
            else
            {
                cooldownTime = TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentCooldown;
            }

            // Whole years come from YearDuration, and the leftover whole days are laid onto a
            // calendar to read months and days: one YearDuration plus 40.7 gives years 1 and rest
            // 40, January 1 plus 40 days is February 10, so months is 1 and days is 9.
            int calculateYears = Mathf.FloorToInt(cooldownTime / TimeManager.Constants.YearDuration);
            int calculateRestDays = Mathf.FloorToInt(cooldownTime - calculateYears * TimeManager.Constants.YearDuration);
            // Months follow the current year's calendar: 59 leftover days reach March 1 in a
            // common year (months 2, days 0) but February 29 in a leap year (months 1, days 28).
            DateTime dateFrom = new DateTime(TPSingleton<TimeManager>.Instance.CurrentDate.Year, 01, 01);
            DateTime dateTo = dateFrom.AddDays(calculateRestDays);
            int calculateMonths = dateTo.Month - dateFrom.Month;
            int calculateDays = dateTo.Day - dateFrom.Day;
            daysCooldown.SetActive(true);
            daysCooldown.ChangeTime(calculateDays);
            // The month counter is also shown whenever years are shown, so a cooldown of exactly
            // one year reads as 1 year, 0 months, 0 days.
            monthsCooldown.SetActive(calculateMonths > 0 || calculateYears > 0);
            monthsCooldown.ChangeTime(calculateMonths);
            yearsCooldown.SetActive(calculateYears > 0);
            yearsCooldown.ChangeTime(calculateYears);
        }

        protected void RefreshCooldownTitle()
        {
            titleText.text = Localizer.Get(TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable? "NeighbourhoodPopup_NextRerollTitle": "NeighbourhoodPopup_NextRecruitmentTitle");
        }

        /// <summary>
        /// Called by the localized base class when text must be redrawn; running the full Refresh
        /// also retranslates the title.
        /// </summary>
        protected override void RefreshText()
        {
            Refresh();
        }

        /// <summary>
        /// Only the timer is recomputed here; the title changes only through Refresh.
        /// </summary>
        protected void UpdateCooldownTimer(int daysPassed)
        {
            if (displayed)
                RefreshCooldownTimer();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (TPSingleton<NeighbourhoodManager>.Exist())
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged -= Refresh;
            }
            if (TPSingleton<TimeManager>.Exist())
            {
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= UpdateCooldownTimer;
            }
        }

        private void Start()
        {
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged += Refresh;
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += UpdateCooldownTimer;
        }
    }
}
