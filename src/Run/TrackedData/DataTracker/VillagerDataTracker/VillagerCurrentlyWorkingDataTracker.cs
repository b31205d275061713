/*
 * Counts villagers currently assigned to work, optionally only those matching a Profiling asset.
 * The static Villager.OnVillagerWorkChanged event reports a villager together with the slot it now
 * works in. A non-null slot is treated as starting work and adds one; a null slot is treated as
 * stopping and removes one. Both directions apply the same profile test, so a matching villager's
 * start and stop cancel out.
 */
using Framework.Save;
using Kingdom.Run.Building;
using Kingdom.Run.Villager.Profiling;
using TPLib;
using UnityEngine;
using FMODUnity;

namespace Kingdom.Run.TrackedData.DataTracker.VillagerDataTracker
{
    [CreateAssetMenu(fileName = "Villager Currently Working Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Villager/New Villager Currently Working",
        order = 0)]
    public class VillagerCurrentlyWorkingDataTracker : FloatDataTracker
    {
        /// <summary>
        /// Optional filter; null counts every villager.
        /// </summary>
        [SerializeField]
        private Profiling villagerProfile;
        public override string EditorOnlyDescription
        {
            get
            {
                return "Villagers currently working nb";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<VillagerCurrentlyWorkingDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            Villager.Villager.OnVillagerWorkChanged += CheckVillagerWorkChanged;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            Villager.Villager.OnVillagerWorkChanged -= CheckVillagerWorkChanged;
        }

        private void CheckVillagerWorkChanged(Villager.Villager villager, BuildingSlot slot)
        {
            if (!CanRegisterData)
                return;

            // The new slot is the only input that picks the direction; the villager's previous
            // slot is not consulted.
            if (slot != null)
                IncrementWorkingVillager(slot, villager);
            else
                DecrementWorkingVillager(slot, villager);
        }

        private void IncrementWorkingVillager(BuildingSlot slot, Villager.Villager villager)
        {
            if (villagerProfile == null || villagerProfile.HasCharacteristic(villager))
            {
                IncrementCurrentValue(1);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"{villager.Id} is now working in {slot.Building.Id} ! total working so far: {CurrentValue}");
            }
        }

        /// <summary>
        /// The slot argument is null on this path, which is why the log line here names only the
        /// villager.
        /// </summary>
        private void DecrementWorkingVillager(BuildingSlot slot, Villager.Villager villager)
        {
            if (villagerProfile == null || villagerProfile.HasCharacteristic(villager))
            {
                DecrementCurrentValue(1);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"{villager.Id} has stopped working ! total working so far: {CurrentValue}");
            }
        }
    }
}
