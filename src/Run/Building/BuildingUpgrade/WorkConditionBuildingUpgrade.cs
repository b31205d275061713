/*
 * Upgrade variant that adds one configured starting amount to both the building's health impact
 * and its moral impact when it is initialized.
 */
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [CreateAssetMenu(fileName = "WorkCondition Building Upgrade 01", menuName =
        "Kingdom/Building/New WorkConditionBuildingUpgrade", order = 0)]
    public class WorkConditionBuildingUpgrade : BuildingUpgrade
    {
        [SerializeField] [Range(-5.0f, 5.0f)]
        private float refStartReducePercentage = 1;
        
        #region Lifecycle

        public override void Copy(BuildingUpgrade upgradeToCopy)
        {
            base.Copy(upgradeToCopy);

            // upgradeToCopy must be a WorkConditionBuildingUpgrade, because the cast is used
            // without a check.
            WorkConditionBuildingUpgrade workConditionBuildingUpgrade = upgradeToCopy as WorkConditionBuildingUpgrade;
            refStartReducePercentage = workConditionBuildingUpgrade.refStartReducePercentage;
        }

        public override BuildingUpgrade CreateInstance()
        {
            return CreateInstance<WorkConditionBuildingUpgrade>();
        }

        public override void Init()
        {
            base.Init();
            // The same value feeds both modifiers. With the default of 1 on a fresh container,
            // each goes from 0 to 1 and raises its own event.
            BuildingUpgrades.HealthImpact.IncreaseHealthImpact(refStartReducePercentage);
            BuildingUpgrades.MoralImpact.IncreaseMoralImpact(refStartReducePercentage);
        }

        #endregion
    }
}
