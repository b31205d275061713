/*
 * Journals each villager assigned to a slot of an illegal building. The template subscribes to
 * BuildingSlot.OnVillagerAddedToBuildingSlot and drops slots whose building is not an
 * IllegalBuilding. For the rest it adds a dated copy holding the villager and the building to the
 * town journal, and that stored pair later supplies the text and the villager list.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Building;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Town.TownJournal.IllicitBuilding
{
    [CreateAssetMenu(fileName = "Illicit Building Added Villager", menuName = "Kingdom/Town Journal/Illicit Building/Added Villager")]
    public class TownJournalIllicitBuildingAddedVillager : TownJournalEntry, IJournalEntryWithVillager
    {
        private Run.Villager.Villager villager;
        private Building.Building building;
        public override void AddListener() => BuildingSlot.OnVillagerAddedToBuildingSlot += CreateJournalEntry;
        public override void RemoveListener() => BuildingSlot.OnVillagerAddedToBuildingSlot -= CreateJournalEntry;
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalIllicitBuildingAddedVillager>();
        public void CreateJournalEntry(BuildingSlot buildingSlot, Run.Villager.Villager villager)
        {
            // Slots of ordinary buildings raise the same event, so this type check is the only
            // filter.
            if (buildingSlot.Building is not IllegalBuilding) return;

            TownJournalIllicitBuildingAddedVillager journalEntry = CreateInstance() as TownJournalIllicitBuildingAddedVillager;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.villager = villager;
            journalEntry.building = buildingSlot.Building;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The arguments are colour, villager id, building id and the localized name of the
            // work linked to the building profile. Only the villager is passed on to
            // TextFormattingManager.
            string formattedText = Localizer.Format
            (
                TextKey,
                ImportanceColorHex,
                villager.Id,
                building.Id,
                building.BuildingProfile.LinkedWork.GetLocalizedWorkName()
            );

            return TextFormattingManager.Instance.Format(formattedText, villager);
        }

        public Run.Villager.Villager[] GetVillagers()
        {
            return new Run.Villager.Villager[] { villager };
        }
    }
}
