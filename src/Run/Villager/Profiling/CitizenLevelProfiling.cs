/*
 * Checks a villager's current citizen level against a configured threshold, either strictly below
 * it or at/above it. It logs the villager id on failure when logging is enabled, and its tooltip
 * line shows the villager's current level in bold.
 */
using System;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling
{
	[Serializable]
	public class CitizenLevelProfiling : Profiling
	{
		[SerializeField] int level = 0;
		[SerializeField, Tooltip("If true is it strictly less than level or if false greater or equal to level.")] bool inferior = false;

		public override string ShortDescription => "TODO Loca";

		public override bool HasCharacteristic(Villager villager)
		{
			// With level 3, inferior false passes levels 3 and up and rejects 2; inferior true
			// passes 0 to 2.
			bool result = inferior ? villager.Citizen.CurrentLevel < level : villager.Citizen.CurrentLevel >= level;
			if (result == false && IsLogEnabled)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the CitizenLevelProfiling (need the citizen level to be {(inferior ? "less" : "equal or higher")} than {level}).");
			}

			return result;
		}

		public override string GetLocalizedTextForEventTooltip(Villager villager)
		{
			string tooltip = $"<b>{"EventTooltip_Citizenship".Get()}</b> (<b>{villager.Citizen.CurrentLevel.ToString()}</b>)";
			return tooltip;
		}
	}
}
