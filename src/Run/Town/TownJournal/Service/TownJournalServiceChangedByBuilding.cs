/*
 * Adds a journal entry whenever a building effect changes a service's value, recording the worker
 * slot's building, villager and work along with the signed amount. Like the other entries, the
 * asset is a template subscribed to AlterServiceBuildingEffect.OnServiceChanged. Each non-zero
 * change to an activated service produces a dated copy, which is added to the town journal. When
 * the text is shown, the amount's sign picks one of three text keys: the inherited TextKey for
 * increases, or for decreases one key if the slot had a villager and another if it had none.
 */
namespace Kingdom.Run.Town.TownJournal.Service
{
    using UnityEngine;

    using TPLib.Localization;

    using Framework;

    using Building;
    using Building.BuildingProduction;
    using Run.Service;
    using Run.Villager;
    using Run.Villager.Work;
    using Application.Localisation;

    [CreateAssetMenu(fileName = "Service Changed By Building", menuName = "Kingdom/Town Journal/Service/Value Changed By Building", order = 0)]
    public class TownJournalServiceChangedByBuilding : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Used for negative amounts when a villager was in the slot; an extra placeholder receives
        /// that villager's work name.
        /// </summary>
        [SerializeField] private string serviceDecreasedTextKey;
        /// <summary>
        /// Used for negative amounts with no villager; the extra placeholder receives the localised
        /// building name instead.
        /// </summary>
        [SerializeField] private string serviceDecreasedWithoutVillagerTextKey;

        Building building;
        Service service;

        Villager villager;
        Work villagerWork;

        /// <summary>
        /// Signed change; its sign selects the text key in GetLocalizedTextContent.
        /// </summary>
        int serviceAmount;

        /// <summary>
        /// The inherited TextKey acts as the increase text, hence this inspector label.
        /// </summary>
        public override string TextKeyLabel => "Service Increased Text Key";

        public override void AddListener()
        {
            Kingdom.Run.Building.BuildingProduction.AlterServiceBuildingEffect.OnServiceChanged += CreateJournalEntry;
        }

        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            var newEntry = entry as TownJournalServiceChangedByBuilding;

            serviceDecreasedTextKey = newEntry.serviceDecreasedTextKey;
            serviceDecreasedWithoutVillagerTextKey = newEntry.serviceDecreasedWithoutVillagerTextKey;
        }

        public override void RemoveListener()
        {
            Kingdom.Run.Building.BuildingProduction.AlterServiceBuildingEffect.OnServiceChanged -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return CreateInstance<TownJournalServiceChangedByBuilding>();
        }

        public void CreateJournalEntry(WorkerSlot workerSlot, Service service, int amountModified)
        {
            // Zero changes and changes to inactive services create no entry.
            if (amountModified == 0 || !service.Activated)
                return;

            var townJournalServiceIncrementedByBuilding = CreateInstance() as TownJournalServiceChangedByBuilding;
            townJournalServiceIncrementedByBuilding.Copy(this);
            townJournalServiceIncrementedByBuilding.SetDateTime(TPLib.TPSingleton<Kingdom.Run.Timing.TimeManager>.Instance.CurrentDate);
            townJournalServiceIncrementedByBuilding.building = workerSlot.Building;
            townJournalServiceIncrementedByBuilding.service = service;
            townJournalServiceIncrementedByBuilding.serviceAmount = amountModified;
            townJournalServiceIncrementedByBuilding.villager = workerSlot.Villager;
            // The villager and work can be null for an empty slot, which sends decreases to the
            // villager-less text key.
            townJournalServiceIncrementedByBuilding.villagerWork = workerSlot.LinkedWork;

            TPLib.TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(townJournalServiceIncrementedByBuilding);
        }

        string localizedText = string.Empty;
        protected override string GetLocalizedTextContent()
        {
            // Zero counts as an increase here, although CreateJournalEntry never stores zero. For
            // example, +3 uses TextKey, while -2 with a villager present uses
            // serviceDecreasedTextKey.
            if (serviceAmount >= 0)
            {
                // Placeholders: colour, service name, amount formatted by ShowAsBonus, villager id
                // or an empty string, building id.
                localizedText = Localizer.Format(TextKey, ImportanceColorHex, Localizer.Get(service.NameLocaKey), serviceAmount.ShowAsBonus(true), villager ? villager.Id : string.Empty, building.Id);
            }
            else
            {
                if (villager != null)
                {
                    localizedText = Localizer.Format(serviceDecreasedTextKey, ImportanceColorHex, Localizer.Get(service.NameLocaKey), serviceAmount.ShowAsBonus(true), villager ? villager.Id : string.Empty, building.Id, villagerWork.GetLocalizedWorkName());
                }
                else
                {
                    localizedText = Localizer.Format(serviceDecreasedWithoutVillagerTextKey, ImportanceColorHex, Localizer.Get(service.NameLocaKey), serviceAmount.ShowAsBonus(true), villager ? villager.Id : string.Empty, building.Id, Localizer.Get(building.NameLocaKey));
                }
            }

            // The same formatting step runs for all three branches, with the villager passed even
            // when it is null.
            return TPLib.TPSingleton<TextFormattingManager>.Instance.Format(localizedText, villager);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { villager };
        }
    }
}
