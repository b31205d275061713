/*
 * Counts sovereign crownings. It listens to the castle's crowning event and adds 1 on each
 * crowning while recording is allowed.
 */
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.TrackedData.DataTracker.BuildingDataTracker
{
    [CreateAssetMenu(fileName = "Sovereign Crowned Data Tracker 01", menuName = "Kingdom/Data Tracker/Building/New Sovereign Crowned", order = 0)]
    public class SovereignCrownedDataTracker : FloatDataTracker
    {
        public override string EditorOnlyDescription => "When a sovereign is crowned";



        public override FloatDataTracker CreateInstance() => CreateInstance<SovereignCrownedDataTracker>();



        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            // Without a castle, no handler is attached and nothing is counted.
            if (TownManager.Instance?.BuildingOwner?.Castle == null)
                return;


            TownManager.Instance.BuildingOwner.Castle.OnSovereignCrowning += IncrementCrownedSovereign;
        }



        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();

            if (TownManager.Instance?.BuildingOwner?.Castle == null)
                return;


            TownManager.Instance.BuildingOwner.Castle.OnSovereignCrowning -= IncrementCrownedSovereign;
        }


        private void IncrementCrownedSovereign()
        {
            // Crownings raised while recording is off are dropped rather than counted later.
            if (!CanRegisterData)
                return;


            IncrementCurrentValue(1f);
            TrackedDataManager.Instance.DataTrackersOwner.Log($"A sovereign have been crowned ! total sovereign in Lakeburg history: {CurrentValue}");
        }
    }
}
