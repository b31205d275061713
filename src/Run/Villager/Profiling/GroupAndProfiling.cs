/*
 * Combines nested profilings with AND: a villager passes only when every child profiling passes.
 * It can also count how many children match. Children are serialized by reference, so the array
 * can hold any Profiling subtype, including other groups.
 */
using System;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling
{
	[Serializable]
	public class GroupAndProfiling : Profiling
	{
		[SerializeField, SerializeReference, Tooltip("In the same group all the profiling checks need to be true to return true (AND).")] Profiling[] profilings = null;

		public Profiling[] Profilings => profilings;
		public override string ShortDescription => "TODO Loca";

		/// <summary>
		/// Evaluates every child without stopping early, so each failing child may write its own
		/// log line; with three children of which two pass, it returns 2.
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
			// A group with no children accepts every villager.
			if (profilings == null || profilings.Length == 0)
			{
				return true;
			}

			bool result = true;
			for (int i = 0; i < profilings.Length; i++)
			{
				// Stops at the first failing child, so later children are not evaluated and do not
				// log.
				if (profilings[i].HasCharacteristic(villager) == false)
				{
					result = false;
					break;
				}
			}

			if (result == false && IsLogEnabled)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the GroupAndProfiling (list of And profilings).");
			}

			return result;
		}
	}
}
