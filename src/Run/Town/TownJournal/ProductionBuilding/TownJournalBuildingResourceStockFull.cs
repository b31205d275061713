/*
 * Journals production lost because a resource's stock was full. There is no single static event
 * here: AddListener walks the town's resources and subscribes to OnProductionWasted on each one
 * that has stock. RemoveListener unsubscribes from the same filtered set. Each waste report yields
 * a dated copy holding the resource id and the wasted amount, which is added to the town journal.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Resource;

namespace Kingdom.Run.Town.TownJournal.ProductionBuilding
{
    [CreateAssetMenu(fileName = "Production Building Resource Stock Full", menuName = "Kingdom/Town Journal/Production Building/Resource Stock Full")]
    public class TownJournalBuildingResourceStockFull : TownJournalEntry
    {
        [SerializeField] private string resourceTextKey;
        private string resourceId;
        private int wastedAmount;
        public override void AddListener()
        {
            // Subscriptions are made per resource, so only the resources present in ResourcesOwner
            // at the time of this call are observed.
            for (int i = 0; i < TownManager.Instance.ResourcesOwner.Resources.Length; i++)
            {
                Run.Resource.Resource resource = TownManager.Instance.ResourcesOwner.Resources[i];
                if (resource.HasStock == false) continue;

                resource.OnProductionWasted += CreateJournalEntry;
            }
        }
        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            var entryType = entry as TownJournalBuildingResourceStockFull;
            resourceTextKey = entryType.resourceTextKey;
        }
        public override void RemoveListener()
        {
            // Returns early when the town manager or its resource owner no longer exists, since
            // nothing is left to unsubscribe from.
            if (TownManager.Exist() == false || TownManager.Instance.ResourcesOwner == null) return;

            for (int i = 0; i < TownManager.Instance.ResourcesOwner.Resources.Length; i++)
            {
                Run.Resource.Resource resource = TownManager.Instance.ResourcesOwner.Resources[i];
                // Uses the same HasStock filter as AddListener, so each removal matches an earlier
                // subscription.
                if (resource.HasStock == false) continue;

                resource.OnProductionWasted -= CreateJournalEntry;
            }
        }
        public override TownJournalEntry CreateInstance() => ScriptableObject.CreateInstance<TownJournalBuildingResourceStockFull>();
        public void CreateJournalEntry(string resourceId, int wastedAmount)
        {
            TownJournalBuildingResourceStockFull journalEntry = CreateInstance() as TownJournalBuildingResourceStockFull;
            journalEntry.Copy(this);
            journalEntry.SetDateTime(TimeManager.Instance.CurrentDate);
            journalEntry.resourceId = resourceId;
            journalEntry.wastedAmount = wastedAmount;
            TownManager.Instance.TownJournalOwner.AddEntry(journalEntry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The inner format fills resourceTextKey with the wasted amount and then the resource
            // id. That string becomes one argument of the outer TextKey format.
            return Localizer.Format
            (
                TextKey,
                ImportanceColorHex,
                Localizer.Format(resourceTextKey, wastedAmount, resourceId)
            );
        }
    }
}
