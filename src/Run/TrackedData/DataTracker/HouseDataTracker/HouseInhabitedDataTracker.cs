/*
 * Counts houses that have a family by listening to the static House.OnDetailedHouseChanged event.
 * Each change on a house with a Family adds one, and each change on a house without one removes
 * one.
 */
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.HouseDataTracker
{
    [CreateAssetMenu(fileName = "House Inhabited Data Tracker 01",
        menuName = "Kingdom/Data Tracker/House/New House Inhabited",
        order = 0)]
    public class HouseInhabitedDataTracker : FloatDataTracker
    {
        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<HouseInhabitedDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            House.House.OnDetailedHouseChanged += TriggerOnHouseChanged;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            House.House.OnDetailedHouseChanged -= TriggerOnHouseChanged;
        }

        private void TriggerOnHouseChanged(House.House house)
        {
            if (!CanRegisterData)
                return;

            // Each notification moves the count by one in the direction given by the house's
            // current Family. There is no lookup of the house's earlier state and no lower bound.
            if (house.Family != null)
                IncrementCurrentValue(1);
            else
                DecrementCurrentValue(1);
        }
    }
}
