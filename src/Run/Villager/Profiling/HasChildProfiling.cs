/*
 * Checks whether a villager has children in the family living in their house, or has none,
 * depending on the flag. The localized short description is chosen by the flag value.
 */
using System;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling
{
	[Serializable]
	public class HasChildProfiling : Profiling
	{
		[SerializeField, Tooltip("Works with the family children, it means they have to be in the same house.")] bool hasChild = false;

		public override string ShortDescription => $"{LocaKeyPrefix}_{hasChild}".Get();

		public override bool HasCharacteristic(Villager villager)
		{
			bool result = true;
			// A villager who is neither owner nor partner of the married couple counts as
			// childless, so they pass only when hasChild is false, whatever the family's child
			// count.
			if (villager.Family.MarriedCouple.IsOwner(villager) == false && villager.Family.MarriedCouple.IsPartner(villager) == false)
			{
				result = (hasChild == false);
			}
			else
			{
				// For a couple member with two children, hasChild true passes; with zero children,
				// only hasChild false passes.
				result = hasChild ? villager.Family.Children.Count > 0 : villager.Family.Children.Count == 0;
			}

			if (result == false && IsLogEnabled)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the HasChildProfiling (need to {(hasChild ? "have" : "not have")} childs).");
			}

			return result;
		}
	}
}
