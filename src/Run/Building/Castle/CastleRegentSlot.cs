/*
 * A penalty worker slot for the castle's regent. Adding a villager runs the base assignment and
 * then raises the static OnVillagerAddedToCastleRegentSlot, while clearing the slot raises
 * nothing. Its gauge fills only while the base gauge can fill and the castle reports
 * IsNeedingRegency.
 */
using System;
using Kingdom.Run.Villager;
using TPLib;
using TPLib.Log;

namespace Kingdom.Run.Building.Castle
{
    public class CastleRegentSlot : CastleWorkerPenaltySlot
    {
        #region Events and Delegates

        public static event Action<BuildingSlot, Villager.Villager> OnVillagerAddedToCastleRegentSlot = (a, b) => { };

        #endregion


        #region Methods

        public CastleRegentSlot(Castle newBuilding) : base(newBuilding) { }

        public override void ChangeVillager(Villager.Villager newVillager)
        {
            #region IGNORE_IF_SAME
            if (newVillager == Villager)
                return;
            #endregion

            base.ChangeVillager(newVillager);

            if (newVillager != null) // Newly added
            {
                OnVillagerAddedToCastleRegentSlot(this, newVillager);
            }
        }

        public override BuildingSlot CreateInstance(Building building)
        {
            return new CastleRegentSlot(building as Castle);
        }

        public override bool CanFillGauge()
        {
            return base.CanFillGauge() &&
                   Castle.IsNeedingRegency;
        }

        #endregion
    }
}
