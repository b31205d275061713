/*
 * Effect that raises the building's need reduction by its percentage when enabled and lowers it by
 * the same amount when disabled.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [Serializable]
    public class ReduceNeedUpgradeEffect : BuildingUpgradeEffect
    {
        [SerializeField] [Range(-5.0f, 5.0f)]
        private float refReducePercentage = 0.03f;

        public float RefReducePercentage => refReducePercentage;

        /// <summary>
        /// Reached through the chain of back-references that the Init methods of the effect list
        /// and the upgrade set.
        /// </summary>
        private BuildingUpgrades.UpgradeNeed UpgradeNeed => BuildingUpgradeEffects.BuildingUpgrade.BuildingUpgrades.Need;
        
        #region Lifecycle
        
        public override void Copy(BuildingUpgradeEffect effectToCopy)
        {
            // effectToCopy must be a ReduceNeedUpgradeEffect, because the cast is used without a
            // check.
            ReduceNeedUpgradeEffect reduceNeedUpgradeEffect = effectToCopy as ReduceNeedUpgradeEffect;
            refReducePercentage = reduceNeedUpgradeEffect.refReducePercentage;
        }

        public override BuildingUpgradeEffect CreateInstance()
        {
            return new ReduceNeedUpgradeEffect();
        }

        public override void DisableEffect()
        {
            UpgradeNeed.DecreaseReduceNeed(refReducePercentage);
        }

        public override void EnableEffect()
        {
            // Adds on top of any starting value from RecyclingBuildingUpgrade. Example: with a
            // start of 1, enabling 0.03 gives 1.03.
            UpgradeNeed.IncreaseReduceNeed(refReducePercentage);
        }

        public override void Init()
        {
            
        }
        
        #endregion
    }
}
