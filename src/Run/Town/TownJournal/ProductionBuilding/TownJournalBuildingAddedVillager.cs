/*
 * Adds a town journal entry each time a villager is placed into a building slot, unless the slot's
 * building is of an excluded type. The asset works as a template. AddListener subscribes it to the
 * static slot event. Each event then creates a new instance, copies the template's settings into
 * it, dates it, stores the villager, building and slot on it, and hands it to the town journal.
 * The stored references are read back later to build the entry text and to answer GetVillagers.
 */
namespace Kingdom.Run.Town.TownJournal.ProductionBuilding
{
    using TPLib.Localization;

    using UnityEngine;

    using Run.Building;
    using Run.Villager;
    using Application.Localisation;

    [CreateAssetMenu(fileName = "Production Building Added Villager", menuName = "Kingdom/Town Journal/Production Building/Added Villager", order = 0)]
    public class TownJournalBuildingAddedVillager : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Compared with the name of the building's concrete class, so a subclass is not excluded
        /// by the name of its base class.
        /// </summary>
        [SerializeField] private string[] buildingsTypeToAvoid;

        /// <summary>
        /// Set only on the instances made by CreateJournalEntry, so it stays null on the template
        /// asset.
        /// </summary>
        Villager villager;
        Building building;
        BuildingSlot buildingSlot;

        public override void AddListener()
        {
            BuildingSlot.OnVillagerAddedToBuildingSlot += CreateJournalEntry;
        }

        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            var newEntry = entry as TownJournalBuildingAddedVillager;
            // Copies the array reference, so the instance and the template share one array.
            buildingsTypeToAvoid = newEntry.buildingsTypeToAvoid;
        }

        public override void RemoveListener()
        {
            BuildingSlot.OnVillagerAddedToBuildingSlot -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return CreateInstance<TownJournalBuildingAddedVillager>();
        }

        public void CreateJournalEntry(BuildingSlot buildingSlot, Villager villager)
        {
            // A match on any listed type ends the call without creating an entry.
            if (buildingsTypeToAvoid.Length > 0)
            {
                for (int i = 0;i < buildingsTypeToAvoid.Length;i++)
                {
                    if (buildingSlot.Building.GetType().Name == buildingsTypeToAvoid[i])
                    {
                        return;
                    }
                }
            }

            var townJournalBuildingAddedVillager = CreateInstance() as TownJournalBuildingAddedVillager;
            // Copy runs first so the template's settings are in place before the event data is
            // stored on the new instance.
            townJournalBuildingAddedVillager.Copy(this);
            townJournalBuildingAddedVillager.SetDateTime(TPLib.TPSingleton<Kingdom.Run.Timing.TimeManager>.Instance.CurrentDate);
            townJournalBuildingAddedVillager.villager = villager;
            townJournalBuildingAddedVillager.building = buildingSlot.Building;
            townJournalBuildingAddedVillager.buildingSlot = buildingSlot;

            TPLib.TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(townJournalBuildingAddedVillager);
        }

        protected override string GetLocalizedTextContent()
        {
            // Placeholders in order: importance colour, villager id, building id, then the name of
            // the work linked to the slot.
            string text = Localizer.Format(TextKey, ImportanceColorHex, villager.Id, building.Id, buildingSlot.LinkedWork.GetLocalizedWorkName());

            return TPLib.TPSingleton<TextFormattingManager>.Instance.Format(text, villager);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { villager };
        }
    }
}
