/*
 * Shows an attendee slot in the building popup: it refuses every villager drop and shows a
 * background image when the slot holds a villager.
 */
using TPLib;
using UnityEngine;
using UnityEngine.UI;
using Kingdom.Run.Villager.Slot;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupAttendeeSlot : VillagerSlotDisplay
    {
        #region Properties
        /// <summary>
        /// Null when the underlying slot is not an AttendeeSlot, which is why Refresh reads it with
        /// a null check.
        /// </summary>
        public AttendeeSlot BuildingSlot => VillagerSlot as AttendeeSlot;
        #endregion

        #region Methods
        public override bool CanDrop(Run.Villager.Villager droppedVillager)
        {
            return false;
        }

        public override bool DropVillager(Run.Villager.Villager droppedVillager)
        {
            // CanDrop returns false here, so this returns false without changing the slot.
            if (!CanDrop(droppedVillager))
                return false;

            BuildingSlot.ChangeVillager(droppedVillager);

            Refresh();

            return true;
        }

        public override void Refresh()
        {
            base.Refresh();

            if (filledSlotBg != null)
                filledSlotBg.enabled = BuildingSlot?.Villager != null;
        }
        #endregion

        #region Serialized fields
        [SerializeField]
        Image filledSlotBg;
        #endregion
    }
}
