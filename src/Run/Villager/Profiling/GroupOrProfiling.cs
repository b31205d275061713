/*
 * Combines nested profilings with OR: a villager passes when at least one child profiling passes.
 * It can also count how many children match. Children are serialized by reference, so they can be
 * any Profiling subtype, including nested groups.
 */
using System;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling
{
	[Serializable]
	public class GroupOrProfiling : Profiling
	{
		[SerializeField, SerializeReference, Tooltip("In the same group if one of the profiling check is true, all the group return true (OR).")] Profiling[] profilings = null;

		public Profiling[] Profilings => profilings;
		public override string ShortDescription => "TODO Loca";

		/// <summary>
		/// Evaluates every child with no early exit; with two of three children passing, it returns
		/// 2.
		/// </summary>
		public int GetMatchedCharacteristicNb(Villager villager)
		{
			int matchedNb = 0;
			for (int i = 0; i < profilings.Length; i++)
			{
				if (profilings[i].HasCharacteristic(villager))
				{
					matchedNb++;
				}
			}

			return matchedNb;
		}

		public override bool HasCharacteristic(Villager villager)
		{
			// A group with no children accepts every villager, the same as the AND group.
			if (profilings == null || profilings.Length == 0)
			{
				return true;
			}

			bool result = false;
			for (int i = 0; i < profilings.Length; i++)
			{
				// Stops at the first passing child, so children after it are neither evaluated nor
				// logged.
				if (profilings[i].HasCharacteristic(villager))
				{
					result = true;
					break;
				}
			}

			if (result == false && IsLogEnabled)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the GroupOrProfiling (list of OR profilings).");
			}

			return result;
		}
	}
}
