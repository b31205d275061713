/*
 * Counts accepted merchant deals by handling the OnDealAccepted event of the neighbourhood
 * manager's trading object. Each deal adds one while CanRegisterData holds, and the running total
 * is logged.
 */
using Kingdom.Run.Neighbourhood;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.EventDataTracker
{
    [CreateAssetMenu(fileName = "Merchant Accepted Deal Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Event/New Merchant Accepted Deal",
        order = 0)]
    public class MerchantDealAcceptedDataTracker : FloatDataTracker
    {
        public override string EditorOnlyDescription
        {
            get
            {
                return "Ernesto's accepted deals nb";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<MerchantDealAcceptedDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            // Unlike the static events other trackers use, this subscribes through
            // NeighbourhoodManager.Instance, so the manager and its NeighbourTrading must exist
            // when events are registered.
            NeighbourhoodManager.Instance.NeighbourTrading.OnDealAccepted += IncrementAcceptedDeal;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            NeighbourhoodManager.Instance.NeighbourTrading.OnDealAccepted -= IncrementAcceptedDeal;
        }

        private void IncrementAcceptedDeal()
        {
            // Deals accepted while registration is off are not counted later.
            if (!CanRegisterData)
                return;

            IncrementCurrentValue(1);
            TrackedDataManager.Instance.DataTrackersOwner.Log(
                $"Merchant deal accepted ! total accepted so far: {CurrentValue}");
        }
    }
}
