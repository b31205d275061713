/*
 * Abstract base for illegal building effects, which are assigned by reference in the inspector;
 * the description key is a fixed prefix plus the concrete class name, for example
 * Building_Effect_Description_RandomKillIllegalEffect.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingIllegal
{
    [Serializable]
    public abstract class BuildingIllegalEffect
    {
        public abstract string DescriptionLoca { get; }
        protected string DescriptionKey => "Building_Effect_Description_" + GetType().Name;
        public abstract void TriggerEffect();
        public abstract void Init();
    }
}
