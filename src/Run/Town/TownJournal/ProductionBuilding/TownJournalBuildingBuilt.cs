/*
 * Journals completed buildings, except those whose concrete type is on a configured skip list. The
 * template listens to Building.OnBuildingBuilt and checks the runtime type name against
 * buildingsTypeToAvoid. It then adds a dated copy holding the building to the town journal, and
 * its text gives the localized building name and id.
 */
using TPLib.Localization;
using TPLib;
using UnityEngine;
using Kingdom.Run.Building;
using Kingdom.Run.Timing;

namespace Kingdom.Run.Town.TownJournal.ProductionBuilding
{
    [CreateAssetMenu(fileName = "Production Building Built", menuName = "Kingdom/Town Journal/Production Building/Built")]
    public class TownJournalBuildingBuilt : TownJournalEntry
    {
        /// <summary>
        /// Holds simple type names without a namespace, compared exactly to the building's runtime
        /// class name.
        /// </summary>
        [SerializeField] private string[] buildingsTypeToAvoid;
        private Building.Building building;
        public override void AddListener() => Building.Building.OnBuildingBuilt += CreateJournalEntry;
        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            var entryType = entry as TownJournalBuildingBuilt;
            buildingsTypeToAvoid = entryType.buildingsTypeToAvoid;
        }
        public override void RemoveListener() => Building.Building.OnBuildingBuilt -= CreateJournalEntry;
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalBuildingBuilt>();
        protected void CreateJournalEntry(Building.Building building)
        {
            if (buildingsTypeToAvoid.Length > 0)
            {
                for (int i = 0; i < buildingsTypeToAvoid.Length; i++)
                {
                    // Matching uses GetType().Name, so listing "IllegalBuilding" skips that exact
                    // class but not a subclass with another name.
                    if (building.GetType().Name == buildingsTypeToAvoid[i]) return;
                }
            }

            TownJournalBuildingBuilt journalEntry = CreateInstance() as TownJournalBuildingBuilt;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.building = building;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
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
