/*
 * An unlockable villager slot that records the Castle it belongs to as its liveable. The Castle
 * property casts that liveable back, giving null for any other type.
 */
using System;
using Kingdom.Run.House;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.Castle
{
    [Serializable]
    public class CastleChildSlot : UnlockableVillagerSlot, ILiveableSlot
    {
        #region Fields

        public Castle Castle => Liveable as Castle;

        public ILiveable Liveable { get; protected set; }

        #endregion


        #region Methods

        public CastleChildSlot(Castle castle)
        {
            Liveable = castle;
        }

        #endregion
    }
}
