/*
 * Adds a journal entry each time a villager is placed in the castle regent slot. The template
 * asset subscribes to the static slot event. Each event clones the template, dates the clone,
 * stores the villager on it and passes it to the town journal owner. The stored villager then
 * supplies both the entry text and the villager list.
 */
using UnityEngine;

using Kingdom.Application.Localisation;
using Kingdom.Run.Building;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Resource;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;

using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.Town.TownJournal.Castle
{
	[CreateAssetMenu(fileName = "Castle Regent Hired", menuName = "Kingdom/Town Journal/Castle/Regent Hired",
		order = 0)]
	public class TownJournalCastleRegentHired : TownJournalEntry, IJournalEntryWithVillager
	{
		/// <summary>
		/// Set only on clones, so the template's value stays null.
		/// </summary>
		private Run.Villager.Villager hiredRegent = null;
		
		public override void AddListener()
		{
			CastleRegentSlot.OnVillagerAddedToCastleRegentSlot += CreateJournalEntry;
		}

		public override void RemoveListener()
		{
			CastleRegentSlot.OnVillagerAddedToCastleRegentSlot -= CreateJournalEntry;
		}

		public override TownJournalEntry CreateInstance()
		{
			return CreateInstance<TownJournalCastleRegentHired>();
		}

		/// <summary>
		/// The building slot argument is not read; only the villager is kept.
		/// </summary>
		public void CreateJournalEntry(BuildingSlot buildingSlot, Run.Villager.Villager newVillager)
		{
			var newEntry = CreateInstance() as TownJournalCastleRegentHired;
			newEntry.Copy(this);
			newEntry.SetDateTime(TimeManager.Instance.CurrentDate);
			newEntry.hiredRegent = newVillager;
			TownManager.Instance.TownJournalOwner.AddEntry(newEntry);
		}

		protected override string GetLocalizedTextContent()
		{
			// The regent's Id fills the key's placeholder after the colour hex, and the result is
			// then formatted again against the villager itself.
			string text = Localizer.Format(TextKey, ImportanceColorHex, hiredRegent.Id);
			text = TextFormattingManager.Instance.Format(text, hiredRegent);
			return text;        
		}
		
		public Run.Villager.Villager[] GetVillagers()
		{
			var villagers = new[]
			{
				hiredRegent,
			};

			return villagers;
		}
	}
}
