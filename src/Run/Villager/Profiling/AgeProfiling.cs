/*
 * Checks whether a villager's physical age is below or at/above a configured threshold, depending
 * on the direction flag. It logs the villager id on failure when logging is enabled. It also gives
 * a localized short description and an event tooltip line that shows the villager's age.
 */
using System;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling
{
	[Serializable]
	public class AgeProfiling : Profiling
	{
		[SerializeField, Range(1, 150)] int age = 16;
		[SerializeField, Tooltip("If true is it strictly less than age or if false greater or equal to age.")] bool inferior = false;

		/// <summary>
		/// The bool is printed as "True" or "False", so each direction uses its own localization
		/// key, which is then formatted with the age.
		/// </summary>
		public override string ShortDescription => $"{LocaKeyPrefix}_{inferior}".Format(age.ToString());

		public override bool HasCharacteristic(Villager villager)
		{
			// With age 16, inferior true passes ages 0 to 15, and inferior false passes 16 and
			// above.
			bool result = inferior ? villager.Identity.PhysicalIdentity.PhysicalAging.Age < age
				: villager.Identity.PhysicalIdentity.PhysicalAging.Age >= age;

			if (result == false && IsLogEnabled)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the AgeProfiling (need the age to be {(inferior ? "less" : "equal or higher")} than {age}).");
			}

			return result;
		}

		public override string GetLocalizedTextForEventTooltip(Villager villager)
		{
			string tooltip = $"<b>{"EventTooltip_Age".Get()}</b> ({villager.Age.ToString()})";
			return $"{tooltip}";
		}
	}
}
