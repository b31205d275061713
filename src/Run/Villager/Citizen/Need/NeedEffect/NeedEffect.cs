/*
 * Abstract base for what a need does when it is met or missed. Subclasses supply an Id, a
 * localised description and TriggerEffect, and may override TryChangeProduction, which does
 * nothing here.
 */
using System;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Citizen.Need;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Need.NeedEffect {

    [Serializable]
    public abstract class NeedEffect {

        public Need Need { get; set; }
        /// <summary>
        /// Built from Id, e.g. "NeedEffect_Description_ChangeStat".
        /// </summary>
        public virtual string EffectDescLocaKey => "NeedEffect_Description_" + Id;
        public abstract string EffectDescLocalised {get;}

        public abstract string Id {get;}
        public abstract void TriggerEffect(Villager owner);
        public virtual void TryChangeProduction(QuantifiedNeed need, bool addValue) { }

    }
}
