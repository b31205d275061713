/*
 * Counts regency periods. It listens to villager changes on the castle's regent slot and adds 1
 * each time a villager is placed there while recording is allowed.
 */
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.TrackedData.DataTracker.BuildingDataTracker
{
    [CreateAssetMenu(fileName = "Regency Data Tracker 01", menuName = "Kingdom/Data Tracker/Building/New Regency", order = 0)]
    public class RegencyDataTracker : FloatDataTracker
    {
        public override string EditorOnlyDescription => "When a new regency period began";



        public override FloatDataTracker CreateInstance() => CreateInstance<RegencyDataTracker>();



        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            // If any link in this chain is missing, no handler is attached and nothing is counted.
            if (TownManager.Instance?.BuildingOwner?.Castle?.RegentSlot == null)
                return;


            TownManager.Instance.BuildingOwner.Castle.RegentSlot.OnVillagerChanged += IncrementCrownedSovereign;
        }



        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();

            if (TownManager.Instance?.BuildingOwner?.Castle?.RegentSlot == null)
                return;


            TownManager.Instance.BuildingOwner.Castle.RegentSlot.OnVillagerChanged -= IncrementCrownedSovereign;
        }



        private void IncrementCrownedSovereign(Villager.Villager regent)
        {
            if (!CanRegisterData)
                return;

            // Emptying the regent slot does not start a period, so it is not counted.
            if (regent == null)
                return;


            IncrementCurrentValue(1f);
            TrackedDataManager.Instance.DataTrackersOwner.Log($"A period of regency began ! total regency in Lakeburg history: {CurrentValue}");
        }
    }
}
