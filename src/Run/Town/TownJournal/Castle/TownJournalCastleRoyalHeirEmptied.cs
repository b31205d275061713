/*
 * Narrows the heir-changed entry so it fires only when a title's heir is cleared, that is, when
 * the event passes a null villager.
 */
using UnityEngine;

namespace Kingdom.Run.Town.TownJournal.Castle
{
	[CreateAssetMenu(fileName = "Castle Royal Heir Emptied", menuName = "Kingdom/Town Journal/Castle/Royal Heir Emptied", order = 0)]
	public class TownJournalCastleRoyalHeirEmptied : TownJournalCastleHeirChanged
	{
		public override TownJournalEntry CreateInstance()
		{
			return CreateInstance<TownJournalCastleRoyalHeirEmptied>();
		}

		protected override bool IsVillagerMatched(Run.Villager.Villager villagerToCheck)
		{
			return villagerToCheck == null;
		}
	}
}
