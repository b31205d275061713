/*
 * Totals neighbours recruited through the static NeighbourRecruitment.OnNeighbourRecruited event,
 * which supplies an integer amount per notification rather than one villager. While
 * CanRegisterData holds, the handler passes that amount to ChangeCurrentValue and logs the new
 * total under the tracker Id.
 */
using Kingdom.Run.Neighbourhood;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.NeighbourhoodDataTracker
{
    [CreateAssetMenu(fileName = "Neighbour Recruitment Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Neighbourhood/New Neighbour Recruitment",
        order = 0)]
    public class NeighbourRecruitmentDataTracker : FloatDataTracker
    {
        public override string EditorOnlyDescription
        {
            get
            {
                return "Recruited neighbours (from neighbour popup only)";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<NeighbourRecruitmentDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            NeighbourRecruitment.OnNeighbourRecruited += IncrementNeighbourRecruited;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            NeighbourRecruitment.OnNeighbourRecruited -= IncrementNeighbourRecruited;
        }

        private void IncrementNeighbourRecruited(int amount)
        {
            if (!CanRegisterData)
                return;

            Debug.Log("Recruited !! ");
            // Passes the event's amount straight to ChangeCurrentValue instead of stepping by one
            // per villager as the other recruitment tracker does.
            ChangeCurrentValue(amount);
            TrackedDataManager.Instance.DataTrackersOwner.Log(
                $"{Id}, neighbour welcomed ! total welcomed from RecruitmentPopup so far: {CurrentValue}");
        }
    }
}
