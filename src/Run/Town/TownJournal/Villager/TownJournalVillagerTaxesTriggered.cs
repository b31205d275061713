/*
 * Records tax income in the town journal and merges every tax event for one resource on the same
 * date into a single entry. On each event it looks up the journal entries stored for the current
 * date under this entry's Id. If one holds the same resource Id, the amount is added to that entry
 * and the journal's entry-added notice is raised. Otherwise a new instance is built from this
 * template, dated and given the resource amount.
 */
using System.Collections.Generic;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Timing;
using Kingdom.Run.Resource;

namespace Kingdom.Run.Town.TownJournal.Villager
{
    [CreateAssetMenu(fileName = "Villager Taxes Triggered", menuName = "Kingdom/Town Journal/Villager/Taxes Triggered")]
    public class TownJournalVillagerTaxesTriggered : TownJournalEntry
    {
        [SerializeField]
        private string resourceTextKey;

        public ResourceAmount ResourceAmount { get; protected set; }

        /// <summary>
        /// True lets several tax events for one date stack into one entry per resource instead of
        /// piling up separate lines.
        /// </summary>
        public override bool IsStackable { get { return true; } }

        public override void AddListener()
        {
            CastleTaxLevel.OnTaxesTriggered += CreateJournalEntry;
        }

        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            TownJournalVillagerTaxesTriggered specificEntry = entry as TownJournalVillagerTaxesTriggered;
            // Beyond the base fields, only resourceTextKey is carried over, so every new entry
            // uses the template's resource text key.
            resourceTextKey = specificEntry.resourceTextKey;
        }

        public override void RemoveListener()
        {
            CastleTaxLevel.OnTaxesTriggered -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerTaxesTriggered>();
        }

        public void CreateJournalEntry(ResourceAmount resource)
        {
            // Example: taxes of 5 and 3 for the same resource on one date give one entry whose
            // amount becomes 8. A different resource on that date gets its own entry.
            List<TownJournalEntry> entries = TPSingleton<TownManager>.Instance.TownJournalOwner.GetTownJournalEntriesByDateTimeAndId(TPSingleton<TimeManager>.Instance.CurrentDate, Id);
            if (entries != null && entries.Count > 0)
            {
                TownJournalVillagerTaxesTriggered specificEntry;
                for (int i = 0; i < entries.Count; i++)
                {
                    specificEntry = entries[i] as TownJournalVillagerTaxesTriggered;
                    if (specificEntry.ResourceAmount.Resource.Id == resource.Resource.Id)
                    {
                        specificEntry.ResourceAmount.ChangeAmount(resource.Amount);
                        // No entry is added on this path, so TriggerOnEntryAdded is raised here in
                        // place of AddEntry.
                        TPSingleton<TownManager>.Instance.TownJournalOwner.TriggerOnEntryAdded();
                        return;
                    }
                }
            }

            // This point is reached when no entry exists for the date or none matches the resource
            // Id.
            TownJournalVillagerTaxesTriggered entry = CreateInstance() as TownJournalVillagerTaxesTriggered;
            entry.Copy(this);
            entry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);

            entry.ResourceAmount = resource;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(entry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The resource part is formatted first from resourceTextKey with the amount and
            // resource Id. It is then nested as the single argument of the main text.
            return Localizer.Format(TextKey, ImportanceColorHex, Localizer.Format(resourceTextKey, ResourceAmount.Amount, ResourceAmount.Resource.Id));
        }
    }
}
