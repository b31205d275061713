/*
 * Upgrade effect that adds a serialized boost percentage to one production slot of the owning
 * building while it is enabled, and removes the same amount when it is disabled. The slot index
 * comes from the parent upgrade. EnableEffect and DisableEffect must be called in pairs so that
 * the increase and the decrease cancel out.
 */
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [Serializable]
    public class BoostProductionUpgradeEffect : BuildingUpgradeEffect
    {
        [SerializeField, Range(-10, 10)] private float refBoostPercentage = 1f;

        public float RefBoostPercentage => refBoostPercentage;
        /// <summary>
        /// Requires the parent upgrade to be an EfficiencyBuildingUpgrade; because the cast uses
        /// 'as', any other type yields null and the member access throws.
        /// </summary>
        private int RefResourceSlotIndex => ((this.BuildingUpgradeEffects.BuildingUpgrade as EfficiencyBuildingUpgrade).RefResourceSlotIndex);

        public override void Copy(BuildingUpgradeEffect effectToCopy)
        {
            // Assumes the argument is the same effect type, and only the percentage is taken from
            // it.
            BoostProductionUpgradeEffect eToCopy = effectToCopy as BoostProductionUpgradeEffect;
            refBoostPercentage = eToCopy.refBoostPercentage;
        }

        public override BuildingUpgradeEffect CreateInstance()
        {
            return new BoostProductionUpgradeEffect();
        }

        public override void DisableEffect()
        {
            this.BuildingUpgradeEffects.BuildingUpgrade.BuildingUpgrades.GetProductionAtIndex(RefResourceSlotIndex).DecreaseBoostProduction(refBoostPercentage);
        }

        public override void EnableEffect()
        {
            this.BuildingUpgradeEffects.BuildingUpgrade.BuildingUpgrades.GetProductionAtIndex(RefResourceSlotIndex).IncreaseBoostProduction(refBoostPercentage);
        }

        public override void Init()
        {
        }
    }
}
