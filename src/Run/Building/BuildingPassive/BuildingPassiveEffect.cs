/*
 * Abstract base for passive building effects. Subclasses build their full and short descriptions
 * from keys made of a prefix plus the class name, implement the enable, disable, init and update
 * hooks, and can notify listeners through TriggerEffectChanged.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPassive
{
    [Serializable]
    public abstract class BuildingPassiveEffect
    {
        /// <summary>
        /// Starts as an empty delegate, so TriggerEffectChanged can invoke it without a null check.
        /// </summary>
        public event Action OnPassiveEffectChanged = () => { };
        /// <summary>
        /// Back-reference that BuildingPassiveEffects.Init sets before it calls the effect's Init.
        /// </summary>
        public BuildingPassiveEffects BuildingPassiveEffects { get; set; }


        public abstract string DescriptionLoca { get; }

        public abstract string ShortDescriptionLoca { get; }

        protected string DescriptionKey => "Building_Effect_Description_" + GetType().Name;
        protected string ShortDescriptionKey => "Building_Effect_ShortDescription_" + GetType().Name;

        public abstract void DisableEffect();
        public abstract void EnableEffect();
        public abstract void Init();
        public abstract void UpdateEffect();

        protected virtual void TriggerEffectChanged()
        {
            OnPassiveEffectChanged();
        }
    } 
}
