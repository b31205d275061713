/*
 * Keeps a running count of couples that are forcing no babies, driven by the static
 * MarriedCouple.OnACoupleIsForcingNoBabiesChanged event. Each notification is read as a toggle: a
 * couple now forcing no babies adds one, and any other change removes one while the count is above
 * zero.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Couple;
using Kingdom.Run.Villager.Profiling;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.CoupleDataTracker
{
    [CreateAssetMenu(fileName = "Couple Child Wish Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Couple/New Couple Child Wish",
        order = 0)]
    public class CoupleDoesntWishBabiesDataTracker : FloatDataTracker
    {
        public override string EditorOnlyDescription
        {
            get
            {
                return "When a couple <b>doesn't want</b> babies";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<CoupleDoesntWishBabiesDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            MarriedCouple.OnACoupleIsForcingNoBabiesChanged += ChangeAmountOfCouplesNotWishingBabies;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            MarriedCouple.OnACoupleIsForcingNoBabiesChanged -= ChangeAmountOfCouplesNotWishingBabies;
        }

        private void ChangeAmountOfCouplesNotWishingBabies(MarriedCouple couple)
        {
            if (!CanRegisterData)
                return;

            // The couple's flag after the change decides the direction. A couple that switches on
            // adds one and returns before the decrement branch.
            if (couple.IsForcingNoBabies)
            {
                IncrementCurrentValue(1);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"A couple doesn't wish babies ! total of couple not wishing babies: {CurrentValue}");
                return;
            }

            // The floor keeps the count from going below zero. For example, a couple may stop
            // forcing no babies while the count is 0 because its earlier switch-on was dropped
            // while CanRegisterData was false.
            if (CurrentValue > 0)
            {
                DecrementCurrentValue(1);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"A couple wish babies ! total of couple wishing babies: {CurrentValue}");
            }
        }
    }
}
