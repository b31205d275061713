/*
 * Upgrade variant that adds a starting boost to one of the two production slots when it is
 * initialized.
 */
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [CreateAssetMenu(fileName = "Efficiency Building Upgrade 01", menuName =
        "Kingdom/Building/New EfficiencyBuildingUpgrade", order = 0)]
    public class EfficiencyBuildingUpgrade : BuildingUpgrade
    {
        [SerializeField] [Range(-10.0f, 10.0f)]
        private float refStartBoostPercentage = 1;

        /// <summary>
        /// The range 0 to 1 matches the two production slots created in BuildingUpgrades.Init.
        /// </summary>
        [SerializeField] [Range(0, 1)]
        private int refResourceSlotIndex = 0;
        public int RefResourceSlotIndex => refResourceSlotIndex;

        #region Lifecycle

        public override void Copy(BuildingUpgrade upgradeToCopy)
        {
            base.Copy(upgradeToCopy);

            // upgradeToCopy must be an EfficiencyBuildingUpgrade, since the cast result is used
            // without a check.
            EfficiencyBuildingUpgrade efficiencyBuildingUpgrade = upgradeToCopy as EfficiencyBuildingUpgrade;
            refStartBoostPercentage = efficiencyBuildingUpgrade.refStartBoostPercentage;
            refResourceSlotIndex = efficiencyBuildingUpgrade.refResourceSlotIndex;
        }

        public override BuildingUpgrade CreateInstance()
        {
            return CreateInstance<EfficiencyBuildingUpgrade>();
        }

        public override void Init()
        {
            base.Init();

            // Runs after base.Init. With the default values on a fresh container, the boost in
            // slot 0 goes from 0 to 1.
            BuildingUpgrades.GetProductionAtIndex(refResourceSlotIndex).IncreaseBoostProduction(refStartBoostPercentage);
        }

        #endregion
    }
}
