/*
 * Counts targeted buildings whose chosen upgrades have all reached max level.
 * InitTargetedBuildingsIds narrows the inherited targets to buildings that own at least one chosen
 * upgrade; when none are chosen, every upgrade id in the settings counts as chosen. Each level
 * change on a targeted building that is not yet registered runs UpdateBuildingMatchingConditions.
 * That method registers the building only when every chosen upgrade it owns is maxed. Buildings
 * are never unregistered, and progress is matches over the narrowed target count.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public class BuildingUpgradeMaxedCondition : BuildingCondition, ISerializable
    {
        /// <summary>
        /// Null or empty means every upgrade id from the settings is targeted.
        /// </summary>
        [SerializeField] private string[] refTargetedUpgrades;

        /// <summary>
        /// Shared cursor for the upgrade loops; each loop resets it before use.
        /// </summary>
        private int upgradeIndex;
        
        public override bool HasProgressValue => true;

        public override float ProgressCurrentValue => BuildingsMatchingConditions.Count;
        public override float ProgressMaxValue => TargetedBuildingsIds.Count;
        
        public string[] TargetedUpgrades { get; protected set; }

        protected void CheckUpgradeLevelUp(BuildingUpgrade buildingUpgrade)
        {
            if (IsConditionMet || !CanUpdateCondition)
                return;
            
            if (IsBuildingTargeted(buildingUpgrade.BuildingUpgrades.Building))
            {
                // Registered buildings are skipped, because nothing in this class removes them
                // again.
                if (!IsBuildingRegistered(buildingUpgrade.BuildingUpgrades.Building.Id))
                {
                    UpdateBuildingMatchingConditions(buildingUpgrade);
                    UpdateConditionProgress();
                }
            }
        }

        protected override bool CheckConditionMet()
        {
            return BuildingsMatchingConditions.Count >= TargetedBuildingsIds.Count;
        }

        protected override void InitTargetedBuildingsIds()
        {
            base.InitTargetedBuildingsIds();

            // The settings ids are copied one by one into a new array, so TargetedUpgrades is a
            // separate array from the settings one.
            if (refTargetedUpgrades == null || refTargetedUpgrades.Length == 0)
            {
                int amountOfUpgrade = TPSingleton<SettingsLinker>.Instance.BuildingUpgradesIds._Strings.Length;
                TargetedUpgrades = new string[amountOfUpgrade];
                
                upgradeIndex = 0;
                while (upgradeIndex < amountOfUpgrade)
                {
                    TargetedUpgrades[upgradeIndex] = TPSingleton<SettingsLinker>.Instance.BuildingUpgradesIds._Strings[upgradeIndex];
                    upgradeIndex++;
                }
            }
            else
            {
                TargetedUpgrades = refTargetedUpgrades;
            }
            
            BuildingOwner buildingDatabase = TPSingleton<TownManager>.Instance.BuildingOwner;
            // The loop walks a snapshot, because ids are removed from the set inside it, and
            // changing a HashSet while enumerating it throws.
            string[] targetedBuildingsIdsCopy = TargetedBuildingsIds.ToArray();
            for (int i = 0; i < targetedBuildingsIdsCopy.Length; i++)
            {
                Building.Building building = buildingDatabase.GetBuildingById(targetedBuildingsIdsCopy[i]);
                // Buildings with no upgrades can never qualify, so they leave the targets and stop
                // counting toward ProgressMaxValue.
                if (!building.BuildingUpgrades.HasUpgrades)
                    TargetedBuildingsIds.Remove(targetedBuildingsIdsCopy[i]);
                else
                {
                    // A building stays targeted if it owns any chosen upgrade; for example, with A
                    // and B chosen, a building owning only B stays.
                    bool hasOneUnlockedUpgrade = false;
                    upgradeIndex = 0;
                    while (upgradeIndex < TargetedUpgrades.Length)
                    {
                        if (building.BuildingUpgrades.Upgrades.ContainsKey(TargetedUpgrades[upgradeIndex]))
                        {
                            hasOneUnlockedUpgrade = true;
                            break;
                        }
                        upgradeIndex ++;
                    }

                    if (!hasOneUnlockedUpgrade)
                        TargetedBuildingsIds.Remove(targetedBuildingsIdsCopy[i]);
                }
            }
        }

        protected override void RegisterEvents()
        {
            BuildingUpgrade.OnLevelChanged += CheckUpgradeLevelUp;
        }

        protected override void UnregisterEvents()
        {
            BuildingUpgrade.OnLevelChanged -= CheckUpgradeLevelUp;
        }

        protected void UpdateBuildingMatchingConditions(BuildingUpgrade buildingUpgrade)
        {
            // The upgrade that raised the event must be maxed first; then any chosen upgrade the
            // building owns that is not maxed stops the check, while chosen upgrades it lacks are
            // ignored. Example: with A and B chosen, A maxed and B below max, nothing is
            // registered until a later level change finds both maxed.
            if (buildingUpgrade.HasReachedMaxLevel)
            {
                upgradeIndex = 0;
                while (upgradeIndex < TargetedUpgrades.Length)
                {
                    if (buildingUpgrade.BuildingUpgrades.Upgrades.ContainsKey(TargetedUpgrades[upgradeIndex]) && 
                        !buildingUpgrade.BuildingUpgrades.Upgrades[TargetedUpgrades[upgradeIndex]].HasReachedMaxLevel)
                        return;
                    
                    upgradeIndex ++;
                }

                RegisterBuilding(buildingUpgrade.BuildingUpgrades.Building.Id);
                UpdateConditionProgress();
            }
        }
        
        private string[] GetUpgradesIds()
        {
            return TPSingleton<SettingsLinker>.Instance.BuildingUpgradesIds._Strings;
        }
    }
}
