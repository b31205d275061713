/*
 * Journals every recruited neighbour. The template subscribes to Neighbour.OnNeighbourRecruited
 * and, with no filtering, adds a dated copy that stores the recruited villager to the town
 * journal. That villager drives the formatted text and is the only one GetVillagers reports.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Neighbourhood.Neighbour;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Town.TownJournal.Neighbourhood
{
    [CreateAssetMenu(fileName = "Neighbour Recruited Entry", menuName = "Kingdom/Town Journal/Neighbourhood/Recruited")]
    public class TownJournalNeighbourRecruited : TownJournalEntry, IJournalEntryWithVillager
    {
        private Run.Villager.Villager villager;
        public override void AddListener() => Neighbour.OnNeighbourRecruited += CreateJournalEntry;
        public override void RemoveListener() => Neighbour.OnNeighbourRecruited -= CreateJournalEntry;

        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalNeighbourRecruited>();
        /// <summary>
        /// Runs on the template instance, but the state it writes lives only on the new copy, so
        /// the template itself keeps no villager.
        /// </summary>
        protected void CreateJournalEntry(Run.Villager.Villager villager)
        {
            TownJournalNeighbourRecruited journalEntry = CreateInstance() as TownJournalNeighbourRecruited;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.villager = villager;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The villager id goes into the text key first, then TextFormattingManager resolves
            // the result against the same villager object.
            string formattedText = Localizer.Format(TextKey, ImportanceColorHex, villager.Id);
            return TextFormattingManager.Instance.Format(formattedText, villager);
        }

        public Run.Villager.Villager[] GetVillagers()
        {
            return new Run.Villager.Villager[] { villager };
        }
    }
}
