/*
 * Reads the TownManager's living villagers in list order. For the first one whose family has a
 * married couple, it returns two villager entries: the couple's Owner, then the Partner. Fewer
 * than two living villagers, or no married couple found, gives an empty array.
 */
using Kingdom.Run.Town;
using System.Collections.Generic;
using TPLib;

namespace Kingdom.Run.Tutorial.EntryData
{
	/// <summary>
	/// Adds both partners of the first married living villager found, each once.
	/// </summary>
	public class TutorialFirstMarriedVillagersStaticData : TutorialEntryStaticData
	{
		public override TutorialEntryData[] GetEntryData()
		{
			var staticData = new List<TutorialEntryData>();

			if (TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.VillagerOwner != null && TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count > 1)
			{
				for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
				{
					Villager.Villager currentVillager = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i];
					if (currentVillager != null)
					{
						// The villager that matches may be either spouse, but the entries always
						// come in Owner-then-Partner order. Example: for living villagers [A, B,
						// C], where B is married and C is the couple's Owner, the result is C then
						// B.
						if (currentVillager.Family != null && currentVillager.Family.MarriedCouple.IsMarried())
						{
							staticData.Add(
								new TutorialVillagerData()
								{
									LinkedVillager = currentVillager.Family.MarriedCouple.Owner
								});

							staticData.Add(
								new TutorialVillagerData()
								{
									LinkedVillager = currentVillager.Family.MarriedCouple.Partner
								});
							// Stopping at the first match keeps a later spouse from adding the
							// same couple again.
							break;
						}
					}
				}
			}

			return staticData.ToArray();
		}
	}
}
