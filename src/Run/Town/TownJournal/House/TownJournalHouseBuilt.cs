/*
 * Builds a dated journal entry for a built house. CreateJournalEntry creates a new instance from
 * this asset, copies its settings, stamps the current date and passes the new entry to the town
 * journal owner.
 */
using TPLib.Localization;
using TPLib;
using UnityEngine;
using Kingdom.Run.Timing;

namespace Kingdom.Run.Town.TownJournal.House
{
    [CreateAssetMenu(fileName = "House Built Journal", menuName = "Kingdom/Town Journal/House/Built")]
    public class TownJournalHouseBuilt : TownJournalEntry
    {
        public override void AddListener() { }
        public override void RemoveListener() { }
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalHouseBuilt>();
        protected void CreateJournalEntry()
        {
            TownJournalHouseBuilt journalEntry = CreateInstance() as TownJournalHouseBuilt;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            // Only the text key and the entry's formatted date feed the format; no importance
            // colour is passed here.
            return Localizer.Format
            (
                TextKey,
                GetFormattedDateTime()
            );
        }
    }
}
