/*
 * Records a journal entry whenever a heritable title's designated heir changes, and leaves the
 * test of which villager counts to subclasses. Each template asset listens to the static title
 * event. On a match it clones itself through CreateInstance and Copy, stamps the current date,
 * stores the title and villager on the clone, and hands the clone to the town journal owner. The
 * matched-title filter passes from template to clone through Copy. The title and villager exist
 * only at runtime and are not serialized.
 */
using System;
using UnityEngine;

using Kingdom.Application.Localisation;
using Kingdom.Run.Building;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.HeritableTitle;

using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.Town.TownJournal.Castle
{
	public abstract class TownJournalCastleHeirChanged : TownJournalEntry, IJournalEntryWithVillager
	{
		#region Fields and Properties

		[field: NonSerialized] public Run.Villager.HeritableTitle.HeritableTitle HeritableTitle { get; protected set; }
		[field: NonSerialized] public Run.Villager.Villager Villager { get; protected set; }

		/// <summary>
		/// Title filter: null lets every title through. Otherwise a title passes when its Type
		/// equals the Type of some element, so an empty, non-null array lets none through.
		/// </summary>
		[SerializeField] private HeritableTitle[] matchedHeritableTitles = null;

		#endregion

		#region Listeners

		public override void AddListener()
		{
			Run.Villager.HeritableTitle.HeritableTitle.OnTitleDesignatedHeirChanged += CreateJournalEntry;
		}

		public override void Copy(TownJournalEntry entry)
		{
			base.Copy(entry);

			var entryMatch = entry as TownJournalCastleHeirChanged;
			// Array assignment copies the reference, so the clone shares the template's array
			// instead of holding its own copy.
			matchedHeritableTitles = entryMatch.matchedHeritableTitles;
		}

		public override void RemoveListener()
		{
			Run.Villager.HeritableTitle.HeritableTitle.OnTitleDesignatedHeirChanged -= CreateJournalEntry;
		}

		public override TownJournalEntry CreateInstance()
		{
			return ScriptableObject.CreateInstance<TownJournalCastleHeirChanged>();
		}

		public void CreateJournalEntry(Run.Villager.HeritableTitle.HeritableTitle title, Run.Villager.Villager villager)
		{
			// Both tests must pass. The title test runs first, and the villager test is skipped
			// when it fails.
			if (IsHeritableTitleMatched(title) == false || IsVillagerMatched(villager) == false) return;

			var newEntry = CreateInstance() as TownJournalCastleHeirChanged;
			newEntry.Copy(this);
			newEntry.SetDateTime(TimeManager.Instance.CurrentDate);
			newEntry.HeritableTitle = title;
			newEntry.Villager = villager;
			TownManager.Instance.TownJournalOwner.AddEntry(newEntry);
		}

		private void NamesOnOnVillagerNamesChanged()
		{
			TownManager.Instance.TownJournalOwner.TriggerOnEntryAdded();
		}
		
		#endregion
		
		#region Criterion

		protected abstract bool IsVillagerMatched(Run.Villager.Villager villagerToCheck);
		
		protected virtual bool IsHeritableTitleMatched(HeritableTitle titleToCheck)
		{
			if (matchedHeritableTitles != null)
			{
				bool isMatched = false;
				for (int i = 0; i < matchedHeritableTitles.Length; i++)
				{
					if (titleToCheck.Type == matchedHeritableTitles[i].Type)
					{
						isMatched = true;
						break;
					}
				}

				return isMatched;
			}

			return true;
		}

		#endregion
	
		#region Localization

		protected override string GetLocalizedTextContent()
		{
			// Villager?.Id yields a null Id when no villager was stored, which is the case the
			// emptied-heir subclass accepts.
			string text = TextFormattingManager.Instance.Format(Localizer.Format(TextKey, ImportanceColorHex, Villager?.Id),
				Villager);
			return text;
		}

		#endregion

		#region Main Getters

		public Run.Villager.Villager[] GetVillagers()
		{
			var villagers = new[]
			{
				Villager,
			};

			return villagers;
		}

		#endregion
	}
}
