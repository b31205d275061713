/*
 * Turns a configured building into a TutorialBuildingData linked to the live building with the
 * same id. The array is empty when there is no TownManager or BuildingOwner.
 */
using Kingdom.Run.Town;
using System.Collections.Generic;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Tutorial.EntryData
{
	public class TutorialBuildingStaticData : TutorialEntryStaticData
	{
		[SerializeField] private Building.Building building;

		public override TutorialEntryData[] GetEntryData()
		{
			var staticData = new List<TutorialEntryData>();

			if (TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.BuildingOwner != null)
			{
				// An entry is added even if the lookup finds nothing, and its AddData then ignores
				// the null link.
				staticData.Add(
				new TutorialBuildingData()
				{
					LinkedBuilding = TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(this.building.Id)
				});
			}

			return staticData.ToArray();
		}
	}
}
