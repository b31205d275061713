/*
 * Sums how much of one configured resource is taken out of the town stock, using the
 * OnResourceUsed event of the town's ResourcesOwner. Events for other resource ids are ignored.
 * The amount is made positive before it is added, so the total grows whichever sign the event
 * uses.
 */
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.ResourceDataTracker
{
    [CreateAssetMenu(fileName = "Town Resource Used Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Resource/New Town Resource Used",
        order = 0)]
    public class TownResourceUsedDataTracker : FloatDataTracker
    {
        [SerializeField]
        private Resource.Resource resource;
        public override string EditorOnlyDescription
        {
            get
            {
                return "Sum of Town resource " + SurroundTextWithColor(resource?.Id, "FFFF00") + " used from stock";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<TownResourceUsedDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            TownManager.Instance.ResourcesOwner.OnResourceUsed += IncrementResourceUsed;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            // Detaches only when the town manager and its resources owner still exist.
            if (TownManager.Exist() && TownManager.Instance.ResourcesOwner != null)
                TownManager.Instance.ResourcesOwner.OnResourceUsed -= IncrementResourceUsed;
        }

        private void IncrementResourceUsed(string resourceId, int amount)
        {
            if (!CanRegisterData)
                return;

            // Only events whose id equals the configured resource's Id reach the sum.
            if (resource.Id == resourceId)
            {
                // An event reporting -8 used adds 8, the same as one reporting 8.
                if (amount < 0)
                    amount *= -1;

                IncrementCurrentValue(amount);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"Resource {resource.Id}, nb used: {amount}, total: {CurrentValue}");
            }
        }
    }
}
