/*
 * Holds a villager lined up to become sovereign. While the villager is held, the slot listens to
 * its OnExiled event and clears itself if that event fires. The subscription moves with each
 * assignment, so it is removed from the old villager before the new one takes the slot.
 * CrownPotentialSovereign asks the town's castle to crown the held villager and does nothing if
 * the slot is empty or the castle refuses.
 */
using System;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using TPLib;
using TPLib.Log;

namespace Kingdom.Run.Building.Castle
{
    [Serializable]
    public class CastlePotentialSovereignSlot : UnlockableVillagerSlot
    {
        #region Methods

        public override void ChangeVillager(Villager.Villager newVillager)
        {
            #region IGNORE_IF_SAME
            if (newVillager == Villager)
                return;
            #endregion

            // Unsubscribing here stops a former candidate's exile from clearing the new one.
            if (Villager != null)
            {
                Villager.OnExiled -= CheckOnVillagerExiled;
            }

            if (newVillager != null)
            {
                newVillager.OnExiled += CheckOnVillagerExiled;
            }

            base.ChangeVillager(newVillager);
        }

        /// <summary>
        /// Crown the potential sovereign of the castle.
        /// </summary>
        public void CrownPotentialSovereign()
        {
            Castle castle = TownManager.Instance.BuildingOwner.Castle;

            if (Villager == null ||
                !castle.CanMoveIn(Villager))
            {
                return;
            }

            castle.TryCrownVillager(Villager);
        }

        public void RemovePotentialSovereign()
        {
            ChangeVillager(null);
        }

        private void CheckOnVillagerExiled()
        {
            ChangeVillager(null);
        }

        #endregion
    }
}
