/*
 * Sums how much of one configured resource enters the town stock. The town's ResourcesOwner raises
 * OnResourceAdded with a resource id and an amount. The handler compares that id with the
 * serialized resource's Id and adds the amount when they match. Unregistering checks that the town
 * manager and its resources owner still exist before detaching.
 */
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.ResourceDataTracker
{
    [CreateAssetMenu(fileName = "Town Resource Added Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Resource/New Town Resource Added",
        order = 0)]
    public class TownResourceAddedDataTracker : FloatDataTracker
    {
        /// <summary>
        /// Resource to watch; only its Id is read, both for matching events and in the editor
        /// description, which tolerates a null resource.
        /// </summary>
        [SerializeField]
        private Resource.Resource resource;
        public override string EditorOnlyDescription
        {
            get
            {
                return "Sum of Town resource " + SurroundTextWithColor(resource?.Id, "FFFF00") + " added to stock";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<TownResourceAddedDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            TownManager.Instance.ResourcesOwner.OnResourceAdded += IncrementResourceAdded;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            if (TownManager.Exist() && TownManager.Instance.ResourcesOwner != null)
                TownManager.Instance.ResourcesOwner.OnResourceAdded -= IncrementResourceAdded;
        }

        private void IncrementResourceAdded(string resourceId, int amount)
        {
            if (!CanRegisterData)
                return;

            // Matching is by string id. An addition of 5 of another resource leaves the sum
            // unchanged, while 5 of this one raises it by 5.
            if (resource.Id == resourceId)
            {
                IncrementCurrentValue(amount);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"Resource {resource.Id}, nb added: {amount}, total: {CurrentValue}");
            }
        }
    }
}
