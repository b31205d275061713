/*
 * Upgrade variant that switches the building's unlock production flag off when it is initialized;
 * it adds no fields, so Copy only calls the base.
 */
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [CreateAssetMenu(fileName = "Polyvalent Building Upgrade 01", menuName =
        "Kingdom/Building/New PolyvalentBuildingUpgrade", order = 0)]
    public class PolyvalentBuildingUpgrade : BuildingUpgrade
    {
        #region Lifecycle

        public override void Copy(BuildingUpgrade upgradeToCopy)
        {
            base.Copy(upgradeToCopy);
        }

        public override BuildingUpgrade CreateInstance()
        {
            return CreateInstance<PolyvalentBuildingUpgrade>();
        }

        public override void Init()
        {
            base.Init();
            // The flag starts true, so this call raises its change event;
            // UnlockProductionUpgradeEffect can switch it back on.
            BuildingUpgrades.UnlockProduction.DeactivateUnlockProduction();
        }

        #endregion
    }
}
