/*
 * Effect that adds its configured percentage to the building's health impact when enabled and
 * subtracts the same amount when disabled.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [Serializable]
    public class ReduceHealthImpactUpgradeEffect : BuildingUpgradeEffect
    {
        [SerializeField] [Range(-5.0f, 5.0f)]
        private float refReducePercentage = 0.03f;

        public float RefReducePercentage => refReducePercentage;

        /// <summary>
        /// Resolved on every access through the effect list, its upgrade and the container, so all
        /// three back-references must be set first.
        /// </summary>
        private BuildingUpgrades.UpgradeHealthImpact UpgradeHealthImpact => BuildingUpgradeEffects.BuildingUpgrade.BuildingUpgrades.HealthImpact;
        
        #region Lifecycle
        
        public override void Copy(BuildingUpgradeEffect effectToCopy)
        {
            // effectToCopy must be a ReduceHealthImpactUpgradeEffect; the cast is used without a
            // check.
            ReduceHealthImpactUpgradeEffect reduceHealthImpactUpgradeEffect = effectToCopy as ReduceHealthImpactUpgradeEffect;
            refReducePercentage = reduceHealthImpactUpgradeEffect.refReducePercentage;
        }

        public override BuildingUpgradeEffect CreateInstance()
        {
            return new ReduceHealthImpactUpgradeEffect();
        }

        public override void DisableEffect()
        {
            UpgradeHealthImpact.DecreaseHealthImpact(refReducePercentage);
        }

        public override void EnableEffect()
        {
            // Example with 0.03: enabling from 0 gives 0.03 and disabling returns it to 0, so
            // calls must come in pairs to cancel out.
            UpgradeHealthImpact.IncreaseHealthImpact(refReducePercentage);
        }

        public override void Init()
        {
            
        }
        
        #endregion
    }
}
