/*
 * Adds a journal entry each time a villager is placed in the castle owner slot, in the same way as
 * the regent-hired entry. The template asset listens to the static slot event. Each event yields a
 * dated clone that holds the new villager. That villager supplies both the Id placed in the
 * localized text and the single-element villager list.
 */
using System;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Resource;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using TPLib;
using TPLib.Localization;
using Object = UnityEngine.Object;

namespace Kingdom.Run.Town.TownJournal.Castle
{
	[CreateAssetMenu(fileName = "Castle Sovereign Crowned", menuName = "Kingdom/Town Journal/Castle/Sovereign Crowned",
		order = 0)]
	public class TownJournalCastleSovereignCrowned : TownJournalEntry, IJournalEntryWithVillager
	{
		/// <summary>
		/// Runtime-only and set on clones. The template keeps null, so only clones can render their
		/// text.
		/// </summary>
		private Run.Villager.Villager crownedSovereign = null;

		public override void AddListener()
		{
			CastleOwnerSlot.OnVillagerAddedToCastleOwnerSlot += CreateJournalEntry;
		}

		public override void RemoveListener()
		{
			CastleOwnerSlot.OnVillagerAddedToCastleOwnerSlot -= CreateJournalEntry;
		}

		public override TownJournalEntry CreateInstance()
		{
			return CreateInstance<TownJournalCastleSovereignCrowned>();
		}

		/// <summary>
		/// The slot argument is not read; only the villager is kept.
		/// </summary>
		public void CreateJournalEntry(BuildingSlot buildingSlot, Run.Villager.Villager newVillager)
		{
			var newEntry = CreateInstance() as TownJournalCastleSovereignCrowned;
			newEntry.Copy(this);
			newEntry.SetDateTime(TimeManager.Instance.CurrentDate);
			newEntry.crownedSovereign = newVillager;
			TownManager.Instance.TownJournalOwner.AddEntry(newEntry);
		}

		protected override string GetLocalizedTextContent()
		{
			// The Id fills the placeholder after the importance colour hex.
			string text = Localizer.Format(TextKey, ImportanceColorHex, crownedSovereign.Id);
			text = TextFormattingManager.Instance.Format(text, crownedSovereign);
			return text;
		}

		public Run.Villager.Villager[] GetVillagers()
		{
			var villagers = new[]
			{
				crownedSovereign,
			};

			return villagers;
		}
	}
}
