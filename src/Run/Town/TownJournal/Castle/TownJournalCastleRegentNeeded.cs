/*
 * Journals the penalty raised by the castle regent slot. It shares the penalty event with the
 * sovereign-needed entry and keeps only events whose slot is a CastleRegentSlot. Each kept event
 * yields a dated clone that holds the penalty's resource amounts and the villager then in the
 * castle owner slot. The text joins a resource summary built from resourceTextKey with that
 * villager's Id.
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
	[CreateAssetMenu(fileName = "Castle Regent Needed", menuName = "Kingdom/Town Journal/Castle/Regent Needed",
		order = 0)]
	public class TownJournalCastleRegentNeeded : TownJournalEntry, IJournalEntryWithVillager
	{
		#region Fields

		/// <summary>
		/// Authored on the template asset. Copy carries it to each clone, whose field would
		/// otherwise stay null.
		/// </summary>
		[SerializeField] private string resourceTextKey = null;

		/// <summary>
		/// Runtime-only data set on clones when the penalty fires.
		/// </summary>
		private ResourceAmount[] resourceAmounts = null;
		private Run.Villager.Villager sovereign = null;

		#endregion

		#region Listener

		public override void AddListener()
		{
			CastleWorkerPenaltySlot.OnPenaltyTriggered += CreateJournalEntry;
		}

		public override void Copy(TownJournalEntry entry)
		{
			base.Copy(entry);

			var entryMatch = entry as TownJournalCastleRegentNeeded;
			resourceTextKey = entryMatch.resourceTextKey;
		}

		public override void RemoveListener()
		{
			CastleWorkerPenaltySlot.OnPenaltyTriggered -= CreateJournalEntry;
		}

		public override TownJournalEntry CreateInstance()
		{
			return CreateInstance<TownJournalCastleRegentNeeded>();
		}
		
		public void CreateJournalEntry(CastleWorkerPenaltySlot penaltySlot, ResourceAmount[] resourcesAmounts)
		{
			// Penalties from other slot types are dropped here; owner-slot penalties go to the
			// sovereign-needed entry instead.
			if ((penaltySlot is CastleRegentSlot) == false) return;

			var newEntry = CreateInstance() as TownJournalCastleRegentNeeded;
			newEntry.Copy(this);
			newEntry.SetDateTime(TimeManager.Instance.CurrentDate);
			newEntry.resourceAmounts = resourcesAmounts;
			// Read when the event fires, so the entry keeps pointing at whoever held the owner
			// slot at that moment, not a later holder.
			newEntry.sovereign = TownManager.Instance.BuildingOwner.Castle.OwnerSlot.Villager;
			TownManager.Instance.TownJournalOwner.AddEntry(newEntry);
		}

		#endregion

		#region Localization

		protected override string GetLocalizedTextContent()
		{
			string text = Localizer.Format(TextKey, ImportanceColorHex,
				GetResourcesTextContent(resourceTextKey, resourceAmounts, true), sovereign.Id ?? String.Empty);
			text = TextFormattingManager.Instance.Format(text, sovereign);
			return text;
		}

		#endregion

		#region Main Getters

		public Run.Villager.Villager[] GetVillagers()
		{
			var villagers = new Run.Villager.Villager[]
			{
				sovereign
			};

			return villagers;
		}

		#endregion
	}
}
