/*
 * Changes one service's gauge by valueToAdd for duration, tagged with the source "Event". It only
 * acts when the service is already activated; otherwise it logs and returns. The description shows
 * the service name, the value formatted as a bonus, and the duration.
 */
using System;
using Framework;
using Kingdom.Run.Service;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventEffect
{
	public class IncreaseServiceGaugeEventEffect : Kingdom.Run.TownEvent.EventEffect.EventEffect
	{
		public static class Constants
		{
			/// <summary>
			/// Source label passed to ChangeServiceValue for changes made by this effect.
			/// </summary>
			public const string EventString = "Event";
		}

		[SerializeField]
		private Service.Service service;

		[SerializeField]
		[Range(1, 10000)]
		private int duration = 1;

		[SerializeField]
		[Range(-1000, 1000)]
		private int valueToAdd;

		public override string DescriptionLoca => Localizer.Format(DescriptionKey,
			Localizer.Get(service.NameLocaKey), Extensions.ShowAsBonus(valueToAdd), duration);

		public override void Copy(Kingdom.Run.TownEvent.EventEffect.EventEffect effectToCopy)
		{
			IncreaseServiceGaugeEventEffect increaseServiceGaugeEventEffect =
				(IncreaseServiceGaugeEventEffect) effectToCopy;
			this.service = increaseServiceGaugeEventEffect.service;
			this.valueToAdd = increaseServiceGaugeEventEffect.valueToAdd;
			this.duration = increaseServiceGaugeEventEffect.duration;
		}

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
			new IncreaseServiceGaugeEventEffect();

		public override void Init() { }

		public override void TriggerEffect()
		{
			// The service is looked up by id. An inactive service only produces a log entry, and
			// no change is made.
			if (!TownManager.Instance.ServicesOwner.GetServiceById(service.Id).Activated)
			{
				TownManager.Instance.EventOwner.Log(
					$"{nameof(IncreaseServiceGaugeEventEffect)} cannot trigger because the service is not yet activated.");
				return;
			}

			// The value, the "Event" source, the fixed "Default" string and the duration are
			// passed as given.
			TownManager.Instance.ServicesOwner.ChangeServiceValue(service.Id, valueToAdd, Constants.EventString,
				"Default", duration);
		}
	}
}
