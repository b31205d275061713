/*
 * Records the largest stock ever held of one configured town resource. Init seeds the value with
 * the resource's current amount in the town stock. After that, the resource's own OnValueChanged
 * event reports each new stored amount, and the value rises only when that amount exceeds it. The
 * handler is attached to the Resource instance returned by the town's ResourcesOwner; the
 * serialized asset serves only as the id to look up.
 */
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.ResourceDataTracker
{
    [CreateAssetMenu(
        fileName = "Town Resource Highest Amount Stored Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Resource/New Town Resource Highest Amount Stored",
        order = 0)]
    public class TownResourceHighestAmountStoredDataTracker : FloatDataTracker
    {
        [SerializeField]
        private Resource.Resource resource;

        public override string EditorOnlyDescription
        {
            get
            {
                return "Maximum amount of Town resource " + SurroundTextWithColor(resource?.Id, "FFFF00") + " kept in stock";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<TownResourceHighestAmountStoredDataTracker>();
        }

        public override void Init()
        {
            base.Init();
            // Replaces whatever value base.Init left with the stock amount at this moment. A held
            // 60 becomes 40 when 40 is in stock.
            int newAmount = TownManager.Instance.ResourcesOwner.GetResourceById(resource.Id).CurrentValue;
            if (CurrentValue != newAmount)
                CurrentValue = newAmount;
        }
        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            // Looks up the live resource by id. If the town has no resource with that id, no
            // handler is attached and the value stays at its Init amount.
            Resource.Resource resourceToTrack = TownManager.Instance.ResourcesOwner.GetResourceById(resource.Id);
            if (resourceToTrack != null)
                resourceToTrack.OnValueChanged += ChangeResourceStored;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            if (TownManager.Exist() && TownManager.Instance.ResourcesOwner != null)
            {
                // Unregistering repeats the same lookup, so it detaches from the same live
                // instance that registration attached to.
                Resource.Resource resourceToTrack = TownManager.Instance.ResourcesOwner.GetResourceById(resource.Id);
                if (resourceToTrack != null)
                    resourceToTrack.OnValueChanged -= ChangeResourceStored;
            }
        }

        private void ChangeResourceStored(int newStoredAmount)
        {
            if (!CanRegisterData)
                return;

            // Only increases are taken. With a maximum of 40, a new stock of 35 is ignored, and a
            // new stock of 55 makes the maximum 55.
            if (CurrentValue < newStoredAmount)
            {
                ChangeCurrentValue(newStoredAmount);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"Resource {resource.Id}, highest stock changed: {CurrentValue}");
            }
        }
    }
}
