/*
 * Inspector-set overthrow settings for the castle. They hold the resource cost and a trait,
 * exposed read-only as OverthrowCost and TraitToGiveToHeir.
 */
using System;
using Kingdom.Run.Resource;
using Kingdom.Run.Villager.Trait;
using UnityEngine;

namespace Kingdom.Run.Building.Castle
{
    [Serializable]
    public class CastleOverthrowSettings
    {
        #region Properties

        public ResourceCost OverthrowCost => overthrowCost;

        public Trait TraitToGiveToHeir => traitToGiveToHeir;

        #endregion


        #region Fields

        [SerializeField] private ResourceCost overthrowCost;
        [SerializeField] private Trait traitToGiveToHeir;

        #endregion
    }
}
