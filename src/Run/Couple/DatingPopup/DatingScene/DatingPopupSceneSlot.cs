/*
 * A dating scene villager slot that never accepts a dropped villager.
 */
using Kingdom.Run.Villager.Slot;

namespace Kingdom.Run.Couple.DatingPopup.DatingScene
{
    public class DatingPopupSceneSlot : VillagerSlotDisplay
    { 
        public DatingSlot DatingSlot => this.VillagerSlot as DatingSlot; 
    
        /// <summary>
        /// Always false, so DropVillager returns false and leaves the slot unchanged.
        /// </summary>
        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            return false;
        }

        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            if (CanDrop(droppedVillager) == false)
            {
                return false;
            }

            this.DatingSlot.ChangeVillager(droppedVillager);
            
            return true;
        }
    }
}
