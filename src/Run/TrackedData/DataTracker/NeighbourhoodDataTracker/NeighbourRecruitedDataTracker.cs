/*
 * Counts neighbours welcomed into the town through the OnNeighbourWelcomed event of the town's
 * villager owner. The count can be limited to villagers that match a Profiling asset. Subscribing
 * goes through TownManager.Instance, so RegisterEvents needs the town set up. UnregisterEvents
 * tolerates a missing town manager or villager owner and then simply skips detaching.
 */
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Profiling;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.NeighbourhoodDataTracker
{
    [CreateAssetMenu(fileName = "Neighbour Recruited Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Neighbourhood/New Neighbour Recruited",
        order = 0)]
    public class NeighbourRecruitedDataTracker : FloatDataTracker
    {
        /// <summary>
        /// Optional filter; null lets every welcomed villager count.
        /// </summary>
        [SerializeField]
        private Profiling villagerProfile;
        public override string EditorOnlyDescription
        {
            get
            {
                return "Recruited neighbours (from dates + neighbour popup)";
            }
        }

        public override void Copy(FloatDataTracker trackerToCopy)
        {
            base.Copy(trackerToCopy);

            // Copies the profile only from a tracker of the same type; any other source leaves it
            // unchanged.
            if (trackerToCopy is NeighbourRecruitedDataTracker neighbourRecruitmentTracker
                && neighbourRecruitmentTracker != null)
            {
                villagerProfile = neighbourRecruitmentTracker.villagerProfile;
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<NeighbourRecruitedDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            TownManager.Instance.VillagerOwner.OnNeighbourWelcomed += IncrementNeighbourRecruited;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            if (TownManager.Exist() && TownManager.Instance.VillagerOwner != null)
                TownManager.Instance.VillagerOwner.OnNeighbourWelcomed -= IncrementNeighbourRecruited;
        }

        private void IncrementNeighbourRecruited(Villager.Villager recruitedVillager)
        {
            if (!CanRegisterData)
                return;

            // Each matching welcome adds one; a villager that fails the profile leaves the value
            // unchanged.
            if (villagerProfile == null || villagerProfile.HasCharacteristic(recruitedVillager))
            {
                IncrementCurrentValue(1);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"{Id}, neighbour welcomed ! total welcomed so far: {CurrentValue}");
            }
        }
    }
}
