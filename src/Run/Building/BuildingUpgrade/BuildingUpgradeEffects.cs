/*
 * Holds a level's effects: polymorphic templates kept through SerializeReference are cloned into
 * runtime instances in Init, and EnableEffects and DisableEffects forward to every instance in
 * array order.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [Serializable]
    public class BuildingUpgradeEffects
    {
        /// <summary>
        /// Effects reach the building's shared modifiers through this property, so it must be set
        /// before effects are enabled or disabled.
        /// </summary>
        [field: NonSerialized] public BuildingUpgrade BuildingUpgrade { get; set; }
        [field: SerializeField] [field: SerializeReference] private BuildingUpgradeEffect[] refUgradeEffects = null;
        public BuildingUpgradeEffect[] UpgradeEffects { get; private set; }

        public void Copy(BuildingUpgradeEffects effectsToCopy)
        {
            refUgradeEffects = effectsToCopy.refUgradeEffects;
        }

        public void DisableEffects()
        {
            // Before Init the instance array is null, so enabling or disabling does nothing.
            if (UpgradeEffects == null)
            {
                return;
            }

            for (int i = 0; i < UpgradeEffects.Length; i++)
            {
                UpgradeEffects[i].DisableEffect();
            }
        }

        public void EnableEffects()
        {
            if (UpgradeEffects == null)
            {
                return;
            }

            for (int i = 0; i < UpgradeEffects.Length; i++)
            {
                UpgradeEffects[i].EnableEffect();
            }
        }
        
        public void Init()
        {
            UpgradeEffects = new BuildingUpgradeEffect[refUgradeEffects.Length];
            for (int i = 0; i < refUgradeEffects.Length; i++)
            {
                // CreateInstance gives the concrete type and Copy fills its values; the
                // back-reference is set before the effect's own Init.
                UpgradeEffects[i] = refUgradeEffects[i].CreateInstance();
                UpgradeEffects[i].Copy(refUgradeEffects[i]);
                UpgradeEffects[i].BuildingUpgradeEffects = this;
                UpgradeEffects[i].Init();
            }
        }
    }
}
