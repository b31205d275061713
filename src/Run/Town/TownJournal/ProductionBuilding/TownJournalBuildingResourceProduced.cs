/*
 * Journals each batch of resources produced through a stat-bonus production effect, crediting the
 * worker who made it. The template subscribes to
 * ProduceResourceWithStatBonusEffect.OnResourcesProduced and, with no building filter, adds a
 * dated copy holding the slot's villager and the produced amounts to the town journal. The text
 * nests a resource list built with resourceTextKey inside the main message.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Resource;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Town.TownJournal.ProductionBuilding
{
    [CreateAssetMenu(fileName = "Production Building Resource Produced", menuName = "Kingdom/Town Journal/Production Building/Resource Produced")]
    public class TownJournalBuildingResourceProduced : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Key used for the nested resource list; Copy moves it from the template to each new
        /// entry.
        /// </summary>
        [SerializeField] private string resourceTextKey;
        private Run.Villager.Villager villager;
        private ResourceAmount[] resourceAmounts;
        public override void AddListener() => ProduceResourceWithStatBonusEffect.OnResourcesProduced += CreateJournalEntry;
        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            var entryType = entry as TownJournalBuildingResourceProduced;
            resourceTextKey = entryType.resourceTextKey;
        }
        public override void RemoveListener() => ProduceResourceWithStatBonusEffect.OnResourcesProduced -= CreateJournalEntry;
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalBuildingResourceProduced>();

        public void CreateJournalEntry(WorkerSlot workerSlot, ResourceAmount[] resourcesAmounts)
        {
            TownJournalBuildingResourceProduced journalEntry = CreateInstance() as TownJournalBuildingResourceProduced;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            // The villager is read from the slot when the event fires, so a later change of
            // occupant does not affect this entry.
            journalEntry.villager = workerSlot.Villager;
            journalEntry.resourceAmounts = resourcesAmounts;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The resource list comes before the villager id in the arguments;
            // TextFormattingManager then resolves the text against that villager.
            string formattedText = Localizer.Format
            (
                TextKey,
                ImportanceColorHex,
                GetResourcesTextContent(resourceTextKey, resourceAmounts, false),
                villager.Id
            );

            return TextFormattingManager.Instance.Format(formattedText, villager);
        }

        public Run.Villager.Villager[] GetVillagers()
        {
            return new Run.Villager.Villager[] { villager };
        }
    }
}
