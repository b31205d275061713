/*
 * Counts villagers born during the run, optionally only those that match a profile. The tracker
 * listens to VillagersOwner.OnVillagerBirth only while it has listeners (see FloatDataTracker). It
 * adds one for each matching birth while registration is open.
 */
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Profiling;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TrackedData.DataTracker.VillagerDataTracker
{
    [CreateAssetMenu(fileName = "Villager Born Data Tracker 01", menuName = "Kingdom/Data Tracker/Villager/New Villager Born", order = 0)]
    public class VillagerBornDataTracker : FloatDataTracker
    {
        [SerializeField]
        private Profiling villagerProfile = default;

        public override string EditorOnlyDescription => "Total born villagers since game started";

        /// <summary>
        /// Effectively copy the DataTracker as a new instance
        /// </summary>
        public override void Copy(FloatDataTracker trackerToCopy)
        {
            base.Copy(trackerToCopy);

            // The profile is copied only when the source is also a VillagerBornDataTracker;
            // otherwise only the id from the base copy is taken.
            VillagerBornDataTracker villagerBornDataTracker = trackerToCopy as VillagerBornDataTracker;
            if (villagerBornDataTracker != null)
            {
                this.villagerProfile = villagerBornDataTracker.villagerProfile;
            }
        }

        public override FloatDataTracker CreateInstance() => CreateInstance<VillagerBornDataTracker>();

        #region Events

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            VillagersOwner.OnVillagerBirth += IncrementBornVillager;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            VillagersOwner.OnVillagerBirth -= IncrementBornVillager;
        }

        private void IncrementBornVillager(Run.Villager.Villager bornVillager)
        {
            if (!CanRegisterData)
                return;

            // A null profile counts every birth; with a profile set, a villager lacking its
            // characteristic leaves the count unchanged.
            if (villagerProfile == null || villagerProfile.HasCharacteristic(bornVillager))
            {
                IncrementCurrentValue(1);
                TPSingleton<TrackedDataManager>.Instance.DataTrackersOwner.Log(
                    string.Format("{0} has been born ! total born so far: {1}", Id, CurrentValue), CLogLevel.VERBOSE);
            }
        }

        #endregion Events
    }
}
