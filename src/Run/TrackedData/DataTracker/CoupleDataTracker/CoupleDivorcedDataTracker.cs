/*
 * Counts couple break-ups as a float value. It attaches to the static
 * MarriedCouple.OnAfterBreakingUp event when the base tracker registers events. Each break-up that
 * arrives while CanRegisterData holds adds one and writes a log line through the tracked-data
 * manager.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Couple;
using Kingdom.Run.Villager.Profiling;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.CoupleDataTracker
{
    [CreateAssetMenu(fileName = "Couple Divorced Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Couple/New Couple Divorced",
        order = 0)]
    public class CoupleDivorcedDataTracker : FloatDataTracker
    {
        public override string EditorOnlyDescription
        {
            get
            {
                return "When a couple has been divorced";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<CoupleDivorcedDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            MarriedCouple.OnAfterBreakingUp += IncrementMarriedCouple;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            // Removes the same handler that RegisterEvents added. The event is static, so leaving
            // the handler attached would keep this asset receiving break-ups after it unregisters.
            MarriedCouple.OnAfterBreakingUp -= IncrementMarriedCouple;
        }

        private void IncrementMarriedCouple()
        {
            // Break-ups raised while registration is off are dropped, not queued, so they never
            // reach the count.
            if (!CanRegisterData)
                return;

            IncrementCurrentValue(1);
            TrackedDataManager.Instance.DataTrackersOwner.Log(
                $"A couple have been divorced ! total divorced couple so far: {CurrentValue}");
        }
    }
}
