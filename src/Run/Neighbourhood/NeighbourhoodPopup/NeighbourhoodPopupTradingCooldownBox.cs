/*
 * Shows the trading cooldown split into years, months and days. It refreshes when the cooldown is
 * reset and, while the box is shown, each time days pass.
 */
namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
	using System;
	using FMODUnity;
	using Framework.UI;
	using Kingdom.Application.Localisation;
	using Kingdom.Run.Resource;
	using Kingdom.Run.Resource.Display;
	using Kingdom.Run.Timing;
	using Kingdom.Run.Town;
	using Kingdom.Run.Tutorial;
	using Sirenix.OdinInspector;
	using Sirenix.Utilities;
	using TMPro;
	using TPLib;
	using TPLib.UI.Tooltips;
	using UnityEngine;
	using UnityEngine.UI;

	public class NeighbourhoodPopupTradingCooldownBox : DynamicLocalizedMonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI titleText = null;

		[SerializeField] private NeighbourhoodPopupCooldownTime daysCooldown = null;
		[SerializeField] private NeighbourhoodPopupCooldownTime monthsCooldown = null;
		[SerializeField] private NeighbourhoodPopupCooldownTime yearsCooldown = null;

		/// <summary>
		/// Gates only the day-passed refresh; cooldown resets and text refreshes update the box
		/// even while it is hidden.
		/// </summary>
		private bool displayed = false;

		public void Refresh()
		{
			this.RefreshCooldownTimer();
		}

		public void Show()
		{
			this.displayed = true;
		}

		public void Hide()
		{
			this.displayed = false;
		}

		public void RefreshCooldownTimer()
		{
			// The cooldown value is treated as a count of days: whole years are removed first and
			// the remainder becomes days.
			float sec = TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingCooldown;
			var years = Mathf.FloorToInt(sec / TimeManager.Constants.YearDuration);
			var days = Mathf.FloorToInt(sec - (years * TimeManager.Constants.YearDuration));
			var timeManager = TPSingleton<TimeManager>.Instance;
			// The remainder is laid out from 1 January of the current year so that calendar months
			// can be counted; for example, 40 days lands on 10 February, giving 1 month and 9
			// days.
			var currentDate = new System.DateTime(timeManager.CurrentDate.Year, 01, 01);
			var waitDate = currentDate.AddDays(days);
			var months = waitDate.Month - currentDate.Month;
			var displayedDays = waitDate.Day - currentDate.Day;
			this.daysCooldown.SetActive(true);
			this.daysCooldown.ChangeTime(displayedDays);
			// Months show when there are any months or any years; days always show, even at zero.
			this.monthsCooldown.SetActive(months > 0 || years > 0);
			this.monthsCooldown.ChangeTime(months);
			this.yearsCooldown.SetActive(years > 0);
			this.yearsCooldown.ChangeTime(years);
		}

		/// <summary>
		/// Localisation changes rerun the full refresh.
		/// </summary>
		protected override void RefreshText()
		{
			this.Refresh();
		}

		protected void UpdateCooldownTimer(int daysPassed)
		{
			if (this.displayed)
			{
				this.RefreshCooldownTimer();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (TPSingleton<NeighbourhoodManager>.Exist())
			{
				TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnResetCooldown -= this.Refresh;
			}
			if (TPSingleton<TimeManager>.Exist())
			{
				TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= this.UpdateCooldownTimer;
			}
		}

		/// <summary>
		/// Subscriptions are made here and removed in OnDestroy, which is guarded in case the
		/// singletons are already gone.
		/// </summary>
		private void Start()
		{
			TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnResetCooldown += this.Refresh;
			TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += this.UpdateCooldownTimer;
		}
	}
}
