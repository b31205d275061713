/*
 * Journals a slot unlock on an illegal building that is already built. The template listens to
 * BuildingSlot.OnBuildingSlotUnlocked and, for qualifying buildings, adds a dated copy holding the
 * building to the town journal. Its text shows the building's localized name and id.
 */
using TPLib.Localization;
using TPLib;
using UnityEngine;
using Kingdom.Run.Building;
using Kingdom.Run.Timing;

namespace Kingdom.Run.Town.TownJournal.IllicitBuilding
{
    [CreateAssetMenu(fileName = "Illicit Building Slot Unlocked", menuName = "Kingdom/Town Journal/Illicit Building/Slot Unlocked")]
    public class TownJournalIllicitBuildingSlotUnlocked : TownJournalEntry
    {
        private Building.Building building;
        public override void AddListener() => BuildingSlot.OnBuildingSlotUnlocked += CreateJournalEntry;
        public override void RemoveListener() => BuildingSlot.OnBuildingSlotUnlocked -= CreateJournalEntry;
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalIllicitBuildingSlotUnlocked>();
        public void CreateJournalEntry(Building.Building building)
        {
            // Unlocks on other buildings, and on illegal ones not yet built, produce no entry.
            if (building is not IllegalBuilding || !building.IsBuilt) return;

            TownJournalIllicitBuildingSlotUnlocked journalEntry = CreateInstance() as TownJournalIllicitBuildingSlotUnlocked;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.building = building;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            // Colour, localized name and building id are the format arguments, in that order.
            return Localizer.Format
            (
                TextKey,
                ImportanceColorHex,
                Localizer.Get(building.NameLocaKey),
                building.Id
            );
        }
    }
}
