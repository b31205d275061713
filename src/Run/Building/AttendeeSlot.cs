/*
 * Keeps this slot subscribed to its current villager's OnExiled event, so an exiled villager
 * empties the slot; ChangeVillager moves the subscription from the old villager to the new one
 * before the base call.
 */
using System;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager;

namespace Kingdom.Run.Building
{
    [Serializable]
    public class AttendeeSlot : UnlockableVillagerSlot
    {
        public override void ChangeVillager(Villager.Villager newVillager)
        {
            if (newVillager == this.Villager)
                return;

            if (this.Villager != null)
                this.Villager.OnExiled -= CheckOnVillagerExiled;

            if (newVillager != null)
                newVillager.OnExiled += this.CheckOnVillagerExiled;

            base.ChangeVillager(newVillager);
        }

        void CheckOnVillagerExiled()
        {
            ChangeVillager(null);
        }
    }
}
