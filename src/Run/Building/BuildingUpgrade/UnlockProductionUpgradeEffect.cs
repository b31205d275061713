/*
 * Effect that turns the building's unlock production flag on when enabled and off when disabled;
 * it has no settings, so Copy and Init do nothing.
 */
using System;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [Serializable]
    public class UnlockProductionUpgradeEffect : BuildingUpgradeEffect
    {
        private BuildingUpgrades.UpgradeUnlockProduction UpgradeUnlockProduction => BuildingUpgradeEffects.BuildingUpgrade.BuildingUpgrades.UnlockProduction;
        
        #region Lifecycle
        
        public override void Copy(BuildingUpgradeEffect effectToCopy)
        {
            
        }

        public override BuildingUpgradeEffect CreateInstance()
        {
            return new UnlockProductionUpgradeEffect();
        }

        public override void DisableEffect()
        {
            // The flag is shared by the whole building, so this turns it off even if another
            // enabled effect turned it on.
            UpgradeUnlockProduction.DeactivateUnlockProduction();
        }

        public override void EnableEffect()
        {
            UpgradeUnlockProduction.ActivateUnlockProduction();
        }

        public override void Init()
        {
            
        }
        
        #endregion
    }
}
