/*
 * Owner slot of the house popup, the only slot type in these files that accepts drops. Dropping a
 * villager moves that villager's whole family into the liveable.
 */
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Family;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupOwnerSlot : HousePopupSlot
    {
        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            // A castle never accepts a dropped owner.
            if(this.LiveableSlot?.Liveable is Castle)
            {
                return false;
            }

            // A drop needs a linked and unlocked slot, a villager other than the current occupant,
            // and acceptance by both the slot and the liveable.
            return this.LiveableSlot != null && !this.UnlockableVillagerSlot.IsLocked && droppedVillager != null && droppedVillager != this.LiveableSlot.Villager && this.VillagerSlot.CanPopulate(droppedVillager) && this.LiveableSlot.Liveable.CanMoveIn(droppedVillager);
        }
        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            if(!this.CanDrop(droppedVillager))
            {
                return false;
            }

            if(droppedVillager == null || droppedVillager == this.LiveableSlot.Villager)
            {
                return false;
            }

            if(this.LiveableSlot.Liveable.CanMoveIn(droppedVillager))
            {
                // If the dropped villager is the partner of its couple, SwitchOwnership is called
                // before the family moves in.
                if (droppedVillager.Family.MarriedCouple.IsPartner(droppedVillager))
                {
                    droppedVillager.Family.MarriedCouple.SwitchOwnership();
                }

                this.LiveableSlot.Liveable.ChangeFamily(droppedVillager.Family);
            }

            return true;
        }
    }
}
