/*
 * Shows the day of the month from the base TimeHUD's DateTime and tints it with pauseColor while
 * time is paused, recoloring whenever the pause state changes.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;


#pragma warning disable 0414
#pragma warning disable 0169

namespace Kingdom.Run.Timing.HUD
{
    public class DayHUD : TimeHUD
    {
        [SerializeField]
        private Color pauseColor;

        protected override void RefreshText()
        {
            // The "dd" format gives a two-digit day, so 5 becomes "05".
            TimeText.text = string.Format("{0:dd}", DateTime);
        }
        protected override void OnDestroy()
        {
            // TimeManager may already be gone during teardown, so unsubscribing is skipped in that
            // case.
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
            TimeManager.Instance.AvailableSpeedsList.OnPauseChanged += SetUnlockedTextColor;
        }
    }
}
