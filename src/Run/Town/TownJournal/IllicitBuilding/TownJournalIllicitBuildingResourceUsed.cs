/*
 * Journals resources consumed by an illegal building's production. The template subscribes to
 * BuildingProductionConditions.OnResourceUsed, ignores worker slots outside an IllegalBuilding,
 * and adds a dated copy that keeps the building and the consumed amounts. Its text nests a
 * resource list, formatted with the separately configured resourceTextKey, inside the main TextKey
 * message.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Building;
using Kingdom.Run.Resource;
using Kingdom.Run.Building.BuildingProduction;

namespace Kingdom.Run.Town.TownJournal.IllicitBuilding
{
    [CreateAssetMenu(fileName = "Illicit Building Resource Used", menuName = "Kingdom/Town Journal/Illicit Building/Resource Used")]
    public class TownJournalIllicitBuildingResourceUsed : TownJournalEntry
    {
        /// <summary>
        /// Second key, used for the resource list. Copy carries it from the template so that each
        /// new entry can render the list.
        /// </summary>
        [SerializeField] private string resourceTextKey;
        private Building.Building building;
        private ResourceAmount[] resourceAmounts;
        /// <summary>
        /// Overrides the label text the base class exposes for the main text key.
        /// </summary>
        public override string TextKeyLabel => "Resource Used Text Key";
        public override void AddListener() => BuildingProductionConditions.OnResourceUsed += CreateJournalEntry;
        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            var entryType = entry as TownJournalIllicitBuildingResourceUsed;
            resourceTextKey = entryType.resourceTextKey;
        }
        public override void RemoveListener() => BuildingProductionConditions.OnResourceUsed -= CreateJournalEntry;
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalIllicitBuildingResourceUsed>();
        public void CreateJournalEntry(WorkerSlot workerSlot, ResourceAmount[] resourceAmounts)
        {
            if (workerSlot.Building is not IllegalBuilding) return;

            TownJournalIllicitBuildingResourceUsed journalEntry = CreateInstance() as TownJournalIllicitBuildingResourceUsed;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.building = workerSlot.Building;
            // Stores the event's array reference itself, so the entry holds the same
            // ResourceAmount array the event passed.
            journalEntry.resourceAmounts = resourceAmounts;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            return Localizer.Format
            (
                TextKey,
                ImportanceColorHex,
                Localizer.Get(building.NameLocaKey),
                GetResourcesTextContent(resourceTextKey, resourceAmounts, false),
                building.Id
            );
        }
    }
}
