using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager.Citizen.Need;
using Sirenix.OdinInspector;
using UnityEngine;
using TPLib;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Trait.Display
{

	/// <summary>
	/// Handle trait quality display
	/// </summary>
	public class TraitQualityDisplay: TraitDisplay
	{
		#region Fields

		/// <summary>
		/// A dictionary containing colors for all Trait qualities
		/// </summary>
		[SerializeField]
		private DataColorDictionary colorDictionary;
		

		/// <summary>
		/// Background image
		/// </summary>
		[SerializeField]
		private Image image;

		/// <summary>
		/// The count of days passed
		/// </summary>
		private int daysPassed;

		#endregion
		#region Methods
		
		/// <summary>
		/// Used to change the displayed need
		/// </summary>
		/// <param name="newNeed"></param>
		public override void ChangeNeed(QuantifiedNeed newNeed)
		{
			if(newNeed == LinkedNeed) return;

			// Unhooks the old need and the day listener before switching so each subscription
			// exists at most once.
			if (LinkedNeed != null)
			{
				LinkedNeed.OnNeedUpdated -= InitNeedGauge;
				TPSingleton<TimeManager>.Instance.OnDayChanged -= RefreshNeedGauge;
			}
			
			base.ChangeNeed(newNeed);

			if (LinkedNeed != null)
			{
				LinkedNeed.OnNeedUpdated += InitNeedGauge;
				TPSingleton<TimeManager>.Instance.OnDayChanged += RefreshNeedGauge;
				// Draws the gauge immediately instead of waiting for the next day change.
				InitNeedGauge();
			}
		}
        
		/// <summary>
		/// Used to change the displayed trait
		/// </summary>
		/// <param name="newTrait"></param>
		public override void ChangeTrait(Trait newTrait)
		{
			if(newTrait == LinkedTrait) return;

			// Only long, non-permanent traits were subscribed, so the same condition decides what
			// to unsubscribe.
			if (LinkedTrait != null && LinkedTrait.TypeDuration == Trait.EnumDurationType.Day 
			                        && LinkedTrait.Permanent == false)
			{
				LinkedTrait.OnRemainingDaysChanged -= RefreshTraitGauge;
				RefreshTraitGauge();
			}
			
			base.ChangeTrait(newTrait);

			// Long, non-permanent traits show a draining gauge; every other trait, or no trait,
			// shows a full image.
			if (LinkedTrait != null && LinkedTrait.TypeDuration == Trait.EnumDurationType.Day && LinkedTrait.Permanent == false)
			{
				LinkedTrait.OnRemainingDaysChanged += RefreshTraitGauge;
				RefreshTraitGauge();
			}
			else
				image.fillAmount = 1;
		}

		/// <summary>
		/// Used to refresh trait display.
		/// </summary>
		public override void Refresh()
		{
			if(LinkedTrait == null)
			{
				image.enabled = false;
				return;
			}

			image.enabled = true;
			// Colours are keyed by the quality enum's name; a missing entry leaves the previous
			// colour in place.
			var color = colorDictionary.GetColorById(LinkedTrait.Quality.ToString());
			if (color == null)
				return;
				
			image.color = color.Value;
		}

		/// <summary>
		/// Handle destroy
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			// Removes the need, trait and day listeners.
			if (LinkedNeed != null)
				LinkedNeed.OnNeedUpdated -= InitNeedGauge;
			if (LinkedTrait != null)
				LinkedTrait.OnRemainingDaysChanged -= RefreshTraitGauge;
			if(LinkedNeed != null && TPSingleton<TimeManager>.Exist())
				TPSingleton<TimeManager>.Instance.OnDayChanged -= RefreshNeedGauge;
		}

		/// <summary>
		/// Handle gauge display with Trait
		/// </summary>
		private void RefreshTraitGauge()
		{
			// For example, 4 remaining of 8 days gives 0.5; a zero DaysDuration divides by zero.
			image.fillAmount = (float)LinkedTrait.RemainingDays / LinkedTrait.DaysDuration;
		}

		/// <summary>
		/// Handle gauge display with Need
		/// </summary>
		private void RefreshNeedGauge()
		{
			// Uses a fixed 30-day span: day 0 is full and day 15 gives 0.5. Days above 30 produce
			// a negative fill, which Image clamps to 0.
			image.fillAmount = (30f - TPSingleton<TimeManager>.Instance.CurrentDate.Day) / 30;
		}

		/// <summary>
		/// Init Gauge Need
		/// </summary>
		private void InitNeedGauge()
		{
			// Stores the current day and sets the same fill as RefreshNeedGauge.
			daysPassed = TPSingleton<TimeManager>.Instance.CurrentDate.Day;
			image.fillAmount = (30f - TPSingleton<TimeManager>.Instance.CurrentDate.Day) / 30;
		}

		#endregion
	}

}
