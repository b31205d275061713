/*
 * Unlocks one slot of a building when the event fires, after the same four checks as
 * BuildingSlotLockedEventCondition: built, has slots, index in range and slot locked. When those
 * checks fail, the effect changes nothing and only logs: at Important level for forced events and
 * as an error otherwise.
 */
namespace Kingdom.Run.TownEvent.EventEffect
{
    using Kingdom.Run.Building;
    using Kingdom.Run.Town;
    using Kingdom.Run.TownEvent;
    using Kingdom.Run.TownEvent.EventEffect;
    using TPLib;
    using TPLib.Localization;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;

    public class UnlockBuildingSlotEventEffect : EventEffect
    {
        [SerializeField]
        private Building targetBuilding;

        [SerializeField]
        [Range(0, 30)]
        private int targetSlotIndex;

        /// <summary>
        /// Passes the raw zero-based index, so index 2 (the third slot) is shown as 2, followed by
        /// the localized building name.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, [targetSlotIndex, Localizer.Get(targetBuilding.NameLocaKey)]);

        /// <summary>
        /// Reads the template building's RefBuildingSlots, not the live slots; with 4 template
        /// slots, an index of 4 or more sets it.
        /// </summary>
        private bool ShowIndexError => targetBuilding != null && (targetBuilding.RefBuildingSlots == null || targetSlotIndex >= targetBuilding.RefBuildingSlots.Length);

        public override void Copy(EventEffect effectToCopy)
        {
            var copyInstance = effectToCopy as UnlockBuildingSlotEventEffect;
            this.targetBuilding = copyInstance.targetBuilding;
            this.targetSlotIndex = copyInstance.targetSlotIndex;
        }

        public override EventEffect CreateInstance()
        {
            return new UnlockBuildingSlotEventEffect();
        }

        public override void Init()
        {

        }

        public override void TriggerEffect()
        {
            var building = TownManager.Instance.BuildingOwner.GetBuildingById(this.targetBuilding.Id);

            // The checks are ordered so BuildingSlots is indexed only after the length check has
            // passed.
            if (building.IsBuilt && building.HasSlots() && building.BuildingSlots.Length > this.targetSlotIndex && building.BuildingSlots[this.targetSlotIndex].IsLocked)
            {
                building.BuildingSlots[this.targetSlotIndex].Unlock();
            }
            else if (this.Event.WasForced)
            {
                TownManager.Instance.EventOwner.Log($"The UnlockBuildingSlotEventEffect was canceled because the target building {building.Id} can not unlock the slot {this.targetSlotIndex}, the event was forced.", CLogLevel.Important);
            }
            else
            {
                TownManager.Instance.EventOwner.LogError($"The UnlockBuildingSlotEventEffect was canceled because the target building {building.Id} can not unlock the slot {this.targetSlotIndex} but the event was NOT forced.",
                    CLogLevel.Verbose, true, true);
            }
        }
    }
}
