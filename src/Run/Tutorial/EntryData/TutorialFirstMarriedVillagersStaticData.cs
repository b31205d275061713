using Kingdom.Run.Town;
using System.Collections.Generic;
using TPLib;

namespace Kingdom.Run.Tutorial.EntryData
{
	/// <summary>
	/// Adds both partners of every married living villager. Each married pair is met twice in the
	/// loop, so both partners usually appear twice in the output.
	/// </summary>
	public class TutorialFirstMarriedVillagersStaticData : TutorialEntryStaticData
	{
		public override TutorialEntryData[] GetEntryData()
		{
			var staticData = new List<TutorialEntryData>();

			// With fewer than two living villagers, no couple is possible and the result is empty.
			if (TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.VillagerOwner != null && TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count > 1)
			{
				for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
				{
					Villager.Villager currentVillager = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i];
					if (currentVillager != null)
					{
						if (currentVillager.Family != null && currentVillager.Family.MarriedCouple.IsMarried())
						{
							staticData.Add(
								new TutorialVillagerData()
								{
									LinkedVillager = currentVillager
								});

							staticData.Add(
								new TutorialVillagerData()
								{
									LinkedVillager = currentVillager.Family.MarriedCouple.Partner
								});
						}
					}
				}
			}

			return staticData.ToArray();
		}
	}
}
