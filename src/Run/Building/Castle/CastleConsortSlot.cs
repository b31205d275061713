/*
 * A castle worker slot that also acts as a liveable slot whose liveable is its Castle.
 * CreateInstance builds a fresh copy bound to the given building cast to Castle.
 */
using System;
using Kingdom.Run.House;
using Kingdom.Run.Villager;
using TPLib;
using TPLib.Log;

namespace Kingdom.Run.Building.Castle
{
    [Serializable]
    public class CastleConsortSlot : CastleWorkerSlot, ILiveableSlot
    {
        #region Properties

        public ILiveable Liveable => Castle;

        #endregion


        #region Methods

        public CastleConsortSlot(Castle newBuilding) : base(newBuilding) { }

        public override BuildingSlot CreateInstance(Building building)
        {
            return new CastleConsortSlot(building as Castle);
        }

        #endregion
    }
}
