/*
 * Checks whether a villager is married or single, depending on the flag, and logs the villager id
 * on failure when logging is enabled.
 */
using System;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling
{
	[Serializable]
	public class MarriedProfiling : Profiling
	{
		[SerializeField] bool isMarried = false;

		public override string ShortDescription => $"{LocaKeyPrefix}_{isMarried}".Get();

		public override bool HasCharacteristic(Villager villager)
		{
			bool result = true;
			// A villager with no family, or one who is a child of their family, counts as single.
			if (villager.Family == null || villager.Family.IsChild(villager))
			{
				result = (isMarried == false);
			}
			else
			{
				// If the married couple is null, the lifted comparison of a null bool? is false,
				// so this fails whether isMarried is true or false.
				result = villager.Family?.MarriedCouple?.IsMarried() == isMarried;
			}

			if (result == false && IsLogEnabled)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the MarriedProfiling (need to be {(isMarried ? "married" : "single")}).");
			}

			return result;
		}
	}
}
