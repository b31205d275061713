/*
 * Turns a configured resource into a TutorialResourceData linked to the live resource with the
 * same id. The array is empty when there is no TownManager or ResourcesOwner.
 */
using Kingdom.Run.Town;
using System.Collections.Generic;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Tutorial.EntryData
{
	public class TutorialResourceStaticData : TutorialEntryStaticData
	{
		[SerializeField] private Kingdom.Run.Resource.Resource resource;

		public override TutorialEntryData[] GetEntryData()
		{
			var staticData = new List<TutorialEntryData>();

			if (TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.ResourcesOwner != null)
			{
				// The entry is added even when nothing matches the id, and its AddData then skips
				// the null link.
				staticData.Add(
				new TutorialResourceData()
				{
					LinkedResource = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.resource.Id)
				});
			}

			return staticData.ToArray();
		}
	}
}
