/*
 * Effect that adds its percentage to the building's moral impact when enabled and removes it when
 * disabled.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [Serializable]
    public class ReduceMoralImpactUpgradeEffect : BuildingUpgradeEffect
    {
        [SerializeField] [Range(-5.0f, 5.0f)]
        private float refReducePercentage = 0.03f;

        public float RefReducePercentage => refReducePercentage;

        /// <summary>
        /// Follows the effect list, upgrade and container back-references on each access, so every
        /// link must be set before this is read.
        /// </summary>
        private BuildingUpgrades.UpgradeMoralImpact UpgradeMoralImpact => BuildingUpgradeEffects.BuildingUpgrade.BuildingUpgrades.MoralImpact;
        
        #region Lifecycle
        
        public override void Copy(BuildingUpgradeEffect effectToCopy)
        {
            // Requires effectToCopy to be a ReduceMoralImpactUpgradeEffect.
            ReduceMoralImpactUpgradeEffect reduceMoralImpactUpgradeEffect = effectToCopy as ReduceMoralImpactUpgradeEffect;
            refReducePercentage = reduceMoralImpactUpgradeEffect.refReducePercentage;
        }

        public override BuildingUpgradeEffect CreateInstance()
        {
            return new ReduceMoralImpactUpgradeEffect();
        }

        public override void DisableEffect()
        {
            // Subtracts exactly what EnableEffect added, so enabling and then disabling with 0.03
            // leaves the value unchanged; a zero percentage makes both calls do nothing.
            UpgradeMoralImpact.DecreaseMoralImpact(refReducePercentage);
        }

        public override void EnableEffect()
        {
            UpgradeMoralImpact.IncreaseMoralImpact(refReducePercentage);
        }

        public override void Init()
        {
            
        }
        
        #endregion
    }
}
