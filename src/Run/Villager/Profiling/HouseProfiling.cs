/*
 * Checks whether a villager is housed or homeless. It can also require the villager's family
 * dwelling to have a number of empty child slots that meets a configured comparison.
 */
using System;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling
{
	[Serializable]
	public class HouseProfiling : Profiling
	{
		[SerializeField] private bool isHoused = false;
		[SerializeField] private bool checkFreeChildSlot = false;
		[SerializeField] private TPHelpers.E_GenericComparison comparisonType = TPHelpers.E_GenericComparison.equalOrGreater;
		[SerializeField, Range(0, 5)] private int freeChildSlotCount = 1;

		public override string ShortDescription => $"{LocaKeyPrefix}_{isHoused}".Get();

		public override bool HasCharacteristic(Villager villager)
		{
			// Evaluated as (IsHomeless == false) == isHoused: a homeless villager gives false,
			// which matches isHoused false and passes.
			bool result = villager.IsHomeless == false == isHoused;
			if (result == false && IsLogEnabled)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the HouseProfiling (need to be {(isHoused ? "housed" : "homeless")}).");
			}

			// The slot check runs only after the housing check has passed, so a housing failure
			// logs once and skips it.
			if (result && checkFreeChildSlot)
			{
				// Needs both a dwelling and its empty child slot collection; the count is then
				// compared to freeChildSlotCount using comparisonType.
				if (villager.Family.Liveable?.GetEmptyChildSlots() != null)
				{
					result = TPHelpers.GenericComparison(villager.Family.Liveable.GetEmptyChildSlotCount(), freeChildSlotCount, comparisonType);
				}
				else
				{
					// Returns early, so this failure is not logged.
					return false; // nothing else to check, no empty child slots at all and no liveable
				}

				if (!result && IsLogEnabled)
				{
					TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the HouseProfiling (need to have {TPHelpers.ToText(comparisonType)} {freeChildSlotCount} free child slot).");
				}
			}

			return result;
		}
	}
}
