/*
 * Counts marriages, optionally filtered by two Profiling assets: one checked against the first
 * villager the OnVillagersMarried event passes, and one against the second. A null profile accepts
 * any villager, so with both left empty every marriage counts. Copy carries both profiles over, so
 * a tracker made through CreateInstance and then Copy keeps the same filter as its source.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Couple;
using Kingdom.Run.Villager.Profiling;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.CoupleDataTracker
{
    [CreateAssetMenu(fileName = "Couple Married Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Couple/New Couple Married",
        order = 0)]
    public class CoupleMarriedDataTracker : FloatDataTracker
    {
        /// <summary>
        /// Profile the first married villager must match; null means no filter on that side.
        /// </summary>
        [SerializeField]
        private Profiling coupleOwnerProfile;
        /// <summary>
        /// Profile the second married villager must match; null likewise accepts anyone.
        /// </summary>
        [SerializeField]
        private Profiling couplePartnerProfile;
        public override string EditorOnlyDescription
        {
            get
            {
                return "When a couple has been married";
            }
        }

        /// <summary>
        /// After the base copy, takes both profiles from the source only when it is the same
        /// tracker type. For any other FloatDataTracker, the profiles keep their current values.
        /// </summary>
        public override void Copy(FloatDataTracker trackerToCopy)
        {
            base.Copy(trackerToCopy);

            if (trackerToCopy is CoupleMarriedDataTracker coupleMarriedDataTracker
                && coupleMarriedDataTracker != null)
            {
                coupleOwnerProfile = coupleMarriedDataTracker.coupleOwnerProfile;
                couplePartnerProfile = coupleMarriedDataTracker.couplePartnerProfile;
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<CoupleMarriedDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            MarriedCouple.OnVillagersMarried += IncrementMarriedCouple;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            MarriedCouple.OnVillagersMarried -= IncrementMarriedCouple;
        }

        private void IncrementMarriedCouple(Villager.Villager villagerA, Villager.Villager villagerB)
        {
            if (!CanRegisterData)
                return;

            // Order matters: the owner profile is tested against villagerA and the partner profile
            // against villagerB. A pair that would match only with the roles swapped is not
            // counted.
            if (coupleOwnerProfile == null || coupleOwnerProfile.HasCharacteristic(villagerA))
            {
                if (couplePartnerProfile == null || couplePartnerProfile.HasCharacteristic(villagerB))
                {
                    IncrementCurrentValue(1);
                    TrackedDataManager.Instance.DataTrackersOwner.Log(
                        $"{villagerA.Id} and {villagerB.Id}, have been married ! total married couple so far: {CurrentValue}");
                }
            }
        }
    }
}
