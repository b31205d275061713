/*
 * An unlockable villager slot used for each child place of a castle line flat. The flat passes
 * itself in, and the CastleLineFlat property recovers it by casting Liveable.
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
    public class CastleLineChildSlot : UnlockableVillagerSlot, ILiveableSlot
    {
        #region Fields

        public CastleLineFlat CastleLineFlat => Liveable as CastleLineFlat;

        public ILiveable Liveable { get; protected set; }

        #endregion


        #region Methods

        public CastleLineChildSlot(CastleLineFlat castleLineFlat)
        {
            Liveable = castleLineFlat;
        }

        #endregion
    }
}
