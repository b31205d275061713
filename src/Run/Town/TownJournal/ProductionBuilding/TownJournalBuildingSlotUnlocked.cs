/*
 * Builds a dated journal entry for a slot unlocked on a regular building. CreateJournalEntry skips
 * castles and illegal buildings, then adds a copy of this template holding the building to the
 * town journal. The text shows the building's localized name and the entry's formatted date.
 */
using TPLib.Localization;
using TPLib;
using UnityEngine;
using Kingdom.Run.Building;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Timing;

namespace Kingdom.Run.Town.TownJournal.ProductionBuilding
{
    [CreateAssetMenu(fileName = "Production Building Slot Unlocked", menuName = "Kingdom/Town Journal/Production Building/Slot Unlocked")]
    public class TownJournalBuildingSlotUnlocked : TownJournalEntry
    {
        private Building.Building building;
        public override void AddListener() { }
        public override void RemoveListener() { }
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalBuildingSlotUnlocked>();
        protected void CreateJournalEntry(Building.Building building)
        {
            // Castle and IllegalBuilding unlocks are excluded here; illegal building unlocks have
            // their own entry type, TownJournalIllicitBuildingSlotUnlocked.
            if (building is Kingdom.Run.Building.Castle.Castle || building is IllegalBuilding) return;

            TownJournalBuildingSlotUnlocked journalEntry = CreateInstance() as TownJournalBuildingSlotUnlocked;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.building = building;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            // No importance colour is passed. The key receives the localized building name first
            // and the formatted date second.
            return Localizer.Format
            (
                TextKey,
                Localizer.Get(building.NameLocaKey),
                GetFormattedDateTime()
            );
        }
    }
}
