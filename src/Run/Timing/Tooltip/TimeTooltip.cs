/*
 * Tooltip that shows how long remains until the run's end date, refreshing its text on each
 * in-game day change.
 */
using System;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using UnityEngine;


#pragma warning disable 0414
#pragma warning disable 0169

namespace Kingdom.Run.Timing.Tooltip
{
	public class TimeTooltip : TooltipBase
	{
		[SerializeField] private TextMeshProUGUI descriptionText;

		public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;

		protected override void Awake()
		{
			base.Awake();

			// Subscribed in Awake, so a TimeManager instance must already exist at that point.
			TimeManager.Instance.OnDayChanged += RefreshContent;
		}

		protected override bool CanBeDisplayed()
		{
			return true;
		}

		protected override void RefreshContent()
		{
			TimeSpan timeRemaining = TimeManager.Instance.EndDate - TimeManager.Instance.CurrentDate;
            // Uses integer division by the fixed 365-day year, so 800 days left shows as 800 days
            // and 2 years.
            descriptionText.text = Localizer.Format("Time_Tooltip_Description", timeRemaining.Days, timeRemaining.Days / TimeManager.Constants.YearDuration);
        }

		private void OnDestroy()
		{
			if (TimeManager.Exist())
			{
				TimeManager.Instance.OnDayChanged -= RefreshContent;
			}
		}

		private void RefreshTime()
		{
			if (Displayed)
			{
				RefreshContent();
			}
		}
	}

}
