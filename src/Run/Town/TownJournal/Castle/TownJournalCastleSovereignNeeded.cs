/*
 * Journals the penalty raised by the castle owner slot. It listens to the same penalty event as
 * the regent-needed entry but keeps only CastleOwnerSlot sources. Each kept event stores the slot
 * and the resource amounts on a dated clone. The text names the slot's building by Id, not a
 * villager, so this entry offers no villager list.
 */
using UnityEngine;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Resource;
using Kingdom.Run.Timing;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.Town.TownJournal.Castle
{
	[CreateAssetMenu(fileName = "Castle Sovereign Needed", menuName = "Kingdom/Town Journal/Castle/Sovereign Needed",
		order = 0)]
	public class TownJournalCastleSovereignNeeded : TownJournalEntry
	{
		#region Fields

		[SerializeField] private string resourceTextKey = null;

		/// <summary>
		/// Kept so the text can reach the penalising slot's building when it is rendered.
		/// </summary>
		private CastleWorkerPenaltySlot castlePenaltySlot = null;
		private ResourceAmount[] resourceAmounts = null;

		#endregion


		#region Listener

		public override void AddListener()
		{
			CastleWorkerPenaltySlot.OnPenaltyTriggered += CreateJournalEntry;
		}

		public override void Copy(TownJournalEntry entry)
		{
			base.Copy(entry);

			var entryMatch = entry as TownJournalCastleSovereignNeeded;
			// Carries the authored key to the clone, since a newly created instance starts with
			// null.
			resourceTextKey = entryMatch.resourceTextKey;
		}

		public override void RemoveListener()
		{
			CastleWorkerPenaltySlot.OnPenaltyTriggered -= CreateJournalEntry;
		}

		public override TownJournalEntry CreateInstance()
		{
			return CreateInstance<TownJournalCastleSovereignNeeded>();
		}

		public void CreateJournalEntry(CastleWorkerPenaltySlot penaltySlot, ResourceAmount[] resourcesAmounts)
		{
			// Regent-slot penalties are left to the regent-needed entry.
			if ((penaltySlot is CastleOwnerSlot) == false) return;

			var newEntry = CreateInstance() as TownJournalCastleSovereignNeeded;
			newEntry.Copy(this);
			newEntry.SetDateTime(TimeManager.Instance.CurrentDate);
			newEntry.castlePenaltySlot = penaltySlot;
			newEntry.resourceAmounts = resourcesAmounts;
			TownManager.Instance.TownJournalOwner.AddEntry(newEntry);
		}

		#endregion

		#region Localization

		protected override string GetLocalizedTextContent()
		{
			// The resource summary and the building Id fill the placeholders after the colour hex.
			string text = Localizer.Format(TextKey, ImportanceColorHex,
				GetResourcesTextContent(resourceTextKey, resourceAmounts, true), castlePenaltySlot.Building.Id);
			return text;
		}

		#endregion
	}
}
