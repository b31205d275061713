/*
 * Narrows the heir-changed entry so it fires only when a villager is actually designated as heir.
 * A null villager is ignored.
 */
using UnityEngine;

namespace Kingdom.Run.Town.TownJournal.Castle
{
	[CreateAssetMenu(fileName = "Castle Royal Heir Changed", menuName = "Kingdom/Town Journal/Castle/Royal Heir Changed", order = 0)]
	public class TownJournalCastleRoyalHeirChanged : TownJournalCastleHeirChanged
	{
		public override TownJournalEntry CreateInstance()
		{
			return CreateInstance<TownJournalCastleRoyalHeirChanged>();
		}

		protected override bool IsVillagerMatched(Run.Villager.Villager villagerToCheck)
		{
			return villagerToCheck != null;
		}
	}
}
