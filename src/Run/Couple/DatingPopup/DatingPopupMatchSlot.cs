/*
 * Read-only slot display: CanDrop always returns false, so DropVillager always returns false
 * before touching the villager slot, and the villager shown comes only from whatever slot is
 * assigned.
 */
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupMatchSlot : VillagerSlotDisplay
    {
        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            return false;
        }

        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            if (!CanDrop(droppedVillager))
            {
                return false;
            }
            VillagerSlot.ChangeVillager(droppedVillager);
            Refresh();
            return true;
        }
    }
}
