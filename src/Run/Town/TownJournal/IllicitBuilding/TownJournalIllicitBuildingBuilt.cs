/*
 * Journals the completion of an illegal building and lists the services it affects. The template
 * listens to Building.OnBuildingBuilt, keeps only IllegalBuilding instances and adds a dated copy
 * holding that building to the town journal. The services list is built only when the text is
 * requested, from the building's production service effect at that moment.
 */
using TPLib.Localization;
using TPLib;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Building;
using System.Text;
using Kingdom.Run.Service;

namespace Kingdom.Run.Town.TownJournal.IllicitBuilding
{
    [CreateAssetMenu(fileName = "Illicit Building Built", menuName = "Kingdom/Town Journal/Illicit Building/Built")]
    public class TownJournalIllicitBuildingBuilt : TownJournalEntry
    {
        private Building.Building building;
        public override void AddListener() => Building.Building.OnBuildingBuilt += CreateJournalEntry;
        public override void RemoveListener() => Building.Building.OnBuildingBuilt -= CreateJournalEntry;
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalIllicitBuildingBuilt>();
        public void CreateJournalEntry(Building.Building building)
        {
            if (building is not IllegalBuilding) return;

            TownJournalIllicitBuildingBuilt journalEntry = CreateInstance() as TownJournalIllicitBuildingBuilt;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.building = building;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            StringBuilder servicesText = new StringBuilder();
            string servicesSeparator = ", ";

            // With no service effect, or no targeted services, the list stays empty and an empty
            // string fills its placeholder.
            if (building.BuildingEffects.ProductionsEffects.ServiceModification.ServiceEffect != null)
            {
                Run.Service.Service[] servicesTarget = building.BuildingEffects.ProductionsEffects.ServiceModification.ServiceEffect.GetTargetedServices();
                if (servicesTarget != null)
                {
                    for (int i = 0; i < servicesTarget.Length; i++)
                    {
                        servicesText.Append(Localizer.Get(servicesTarget[i].NameLocaKey) + servicesSeparator);
                    }

                    // Each name is appended with a trailing separator, so the last separator is
                    // cut off. For example, services A and B give "A, B, ", and removing the final
                    // two characters leaves "A, B". An empty array appends nothing and skips the
                    // removal.
                    if (servicesText.Length > 0) servicesText.Remove(servicesText.Length - servicesSeparator.Length, servicesSeparator.Length);
                }
            }

            return Localizer.Format
            (
                TextKey,
                ImportanceColorHex,
                Localizer.Get(building.NameLocaKey),
                building.Id,
                servicesText.ToString()
            );
        }
    }
}
