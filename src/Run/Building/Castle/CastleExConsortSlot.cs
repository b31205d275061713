/*
 * An unlockable villager slot that a castle line flat creates as its OwnerSlot. The constructor
 * stores the flat as the liveable, and the CastleLineFlat property recovers it with an as-cast.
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
    public class CastleExConsortSlot : UnlockableVillagerSlot, ILiveableSlot
    {
        #region Properties

        public CastleLineFlat CastleLineFlat => Liveable as CastleLineFlat;

        public ILiveable Liveable { get; protected set; }

        #endregion


        #region Methods

        public CastleExConsortSlot(CastleLineFlat castleLineFlat)
        {
            Liveable = castleLineFlat;
        }

        #endregion
    }
}
