/*
 * Upgrade variant that adds a configured starting amount to the building's need reduction when it
 * is initialized.
 */
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [CreateAssetMenu(fileName = "Recycling Building Upgrade 01", menuName =
        "Kingdom/Building/New RecyclingBuildingUpgrade", order = 0)]
    public class RecyclingBuildingUpgrade : BuildingUpgrade
    {
        [SerializeField] [Range(-5.0f, 5.0f)]
        private float refStartReducePercentage = 1;
        
        #region Lifecycle

        public override void Copy(BuildingUpgrade upgradeToCopy)
        {
            base.Copy(upgradeToCopy);

            // upgradeToCopy must be a RecyclingBuildingUpgrade, because the cast is used without a
            // check.
            RecyclingBuildingUpgrade recyclingBuildingUpgrade = upgradeToCopy as RecyclingBuildingUpgrade;
            refStartReducePercentage = recyclingBuildingUpgrade.refStartReducePercentage;
        }

        public override BuildingUpgrade CreateInstance()
        {
            return CreateInstance<RecyclingBuildingUpgrade>();
        }

        public override void Init()
        {
            base.Init();
            // With the default of 1 on a fresh container, ReduceNeedPercentage goes from 0 to 1
            // and raises its change event.
            BuildingUpgrades.Need.IncreaseReduceNeed(refStartReducePercentage);
        }

        #endregion
    }
}
