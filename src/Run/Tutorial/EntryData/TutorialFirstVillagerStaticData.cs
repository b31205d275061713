/*
 * Returns one villager entry for the living villager at index 0. The array is empty when there is
 * no TownManager or VillagerOwner, or when no villager is alive.
 */
using Kingdom.Run.Town;
using System.Collections.Generic;
using TPLib;

namespace Kingdom.Run.Tutorial.EntryData
{
	public class TutorialFirstVillagerStaticData : TutorialEntryStaticData
	{
		public override TutorialEntryData[] GetEntryData()
		{
			var staticData = new List<TutorialEntryData>();

			if (TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.VillagerOwner != null && TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count > 0)
			{
				staticData.Add(
				new TutorialVillagerData()
				{
					LinkedVillager = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[0]
				});
			}

			return staticData.ToArray();
		}
	}
}
