/*
 * Shows the localized name of the current month from the base TimeHUD's DateTime and uses
 * pauseColor while time is paused, updating on each pause change.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;


#pragma warning disable 0414
#pragma warning disable 0169

namespace Kingdom.Run.Timing.HUD
{
    public class MonthHUD : TimeHUD
    {
        [SerializeField]
        private Color pauseColor;

        protected override void RefreshText()
        {
            // Month runs from 1 to 12, so the keys go from Time_Month_1 to Time_Month_12.
            TimeText.text = Localizer.Get($"Time_Month_{DateTime.Month}");
        }
        protected override void OnDestroy()
        {
            if (TimeManager.Exist())
            {
                TimeManager.Instance.AvailableSpeedsList.OnPauseChanged -= SetUnlockedTextColor;
            }
            base.OnDestroy();
        }

        protected override void SetUnlockedTextColor()
        {
            TimeText.color = TimeManager.Instance.AvailableSpeedsList.IsPaused == true ? pauseColor : UnlockedColor;
        }

        protected override void Start()
        {
            base.Start();
            // Hooked after base.Start so the base setup runs first, and released in OnDestroy only
            // if TimeManager still exists.
            TimeManager.Instance.AvailableSpeedsList.OnPauseChanged += SetUnlockedTextColor;
        }
    }
}
