/*
 * A villager slot display for the dating popup that refuses villagers already on a date and puts
 * accepted ones into its underlying DatingSlot.
 */
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using TPLib;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupDatingSlot : VillagerSlotDisplay
    {
        public DatingSlot DatingSlot => VillagerSlot as DatingSlot;

        /// <summary>
        /// A villager is accepted when it has no dating slot, or when its slot's IsDating() returns
        /// null.
        /// </summary>
        public override bool CanDrop(Villager.Villager droppedVillager)
            => base.CanDrop(droppedVillager) && (droppedVillager.DatingSlot == null || droppedVillager.DatingSlot.IsDating() == null );

        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            if (!CanDrop(droppedVillager))
                return false;
            // DatingSlot is an as-cast of the base slot, so this relies on the display being bound
            // to a DatingSlot.
            DatingSlot.ChangeVillager(droppedVillager);
            return true;
        }
    }
}
