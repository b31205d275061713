/*
 * Reports the number of houses on the town road instead of keeping its own count: CurrentValue is
 * read live from TownManager.Instance.Road.Houses. The road's OnNewHouseBought event only fires
 * the value-changed notification, so listeners re-read that live figure.
 */
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.HouseDataTracker
{
    [CreateAssetMenu(fileName = "House Built Data Tracker 01",
        menuName = "Kingdom/Data Tracker/House/New House Built",
        order = 0)]
    public class HouseBuiltDataTracker : FloatDataTracker
    {
        public override float CurrentValue
        {
            get
            {
                // Falls back to 0 when the town manager or its road is not available, so reading
                // the value never requires the town to exist.
                if (TownManager.Exist() && TownManager.Instance.Road != null)
                    return TownManager.Instance.Road.Houses.Count;

                return 0;
            }
        }

        public override string EditorOnlyDescription
        {
            get
            {
                return "Current houses built amount";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<HouseBuiltDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            // Registration reads the road without a check; unregistering checks for both the
            // manager and the road before detaching.
            TownManager.Instance.Road.OnNewHouseBought += TriggerOnCurrentValueChanged;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            if (TownManager.Exist() && TownManager.Instance.Road != null)
                TownManager.Instance.Road.OnNewHouseBought -= TriggerOnCurrentValueChanged;
        }

        protected override void TriggerOnCurrentValueChanged()
        {
            // The override gates the notification itself. While CanRegisterData is false,
            // listeners are not told of new houses even though CurrentValue, being live, already
            // includes them.
            if (!CanRegisterData)
                return;

            base.TriggerOnCurrentValueChanged();
            TrackedDataManager.Instance.DataTrackersOwner.Log(
                $"HouseBuiltDataTracker, House built ! total houses so far: {CurrentValue}");
        }
    }
}
