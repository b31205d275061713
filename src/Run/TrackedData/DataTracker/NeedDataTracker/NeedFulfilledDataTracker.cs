/*
 * Counts how many times needs of one configured category are satisfied. The static
 * QuantifiedNeed.OnSatisfiedNeed event reports satisfied needs of any category. The handler keeps
 * only those whose Need.Category equals the serialized needCategory and adds one for each. Copy
 * transfers that category, so instances made from a source tracker follow the same need.
 */
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Resource;
using Kingdom.Run.Villager.Citizen.Need;
using Kingdom.Run.Villager.Profiling;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.NeedDataTracker
{
    [CreateAssetMenu(fileName = "Need Fulfilled Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Need/New Need Fulfilled",
        order = 0)]
    public class NeedFulfilledDataTracker : FloatDataTracker
    {
        /// <summary>
        /// Category to count; set on the asset and shown highlighted in the editor description.
        /// </summary>
        [SerializeField]
        private Need.NeedCategory needCategory;
        public override string EditorOnlyDescription
        {
            get
            {
                return "Sum of need " + SurroundTextWithColor(needCategory.ToString(), "FFFF00") + " fulfilled";
            }
        }

        public override void Copy(FloatDataTracker trackerToCopy)
        {
            base.Copy(trackerToCopy);

            // Only a source of the same type supplies a category; otherwise the field keeps its
            // value.
            if (trackerToCopy is NeedFulfilledDataTracker needFulfilledDataTracker
                && needFulfilledDataTracker != null)
            {
                needCategory = needFulfilledDataTracker.needCategory;
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<NeedFulfilledDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            QuantifiedNeed.OnSatisfiedNeed += IncrementFulfilledNeed;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            QuantifiedNeed.OnSatisfiedNeed -= IncrementFulfilledNeed;
        }

        private void IncrementFulfilledNeed(QuantifiedNeed fulfillQuantifiedNeed)
        {
            if (!CanRegisterData)
                return;

            // One satisfied need adds exactly one, whatever quantity the QuantifiedNeed holds.
            if (needCategory == fulfillQuantifiedNeed.Need.Category)
            {
                IncrementCurrentValue(1);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"NeedFulfilledDataTracker, Fulfilled need {needCategory} ! total fulfilled so far: {CurrentValue}");
            }
        }
    }
}
