/*
 * Holds a building's upgrades and the shared modifier objects that their levels and effects
 * change: two production boost slots, a need reduction, health and moral impact values, and an
 * unlock production flag. Init must run before anything reads these. It creates the modifiers
 * before it clones each upgrade template, because upgrade subclasses change the modifiers in their
 * own Init. Each modifier changes its value by a delta, ignores zero deltas and unchanged results,
 * and raises its event only on a real change. A static id list collects upgrade ids across all
 * buildings for the dev console commands, and serialization saves and restores each upgrade's
 * level by id.
 */
using System;
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [Serializable]
    public class BuildingUpgrades : ISerializable
    {
        /// <summary>
        /// Not serialized; Deserialize reads its Id when logging an unknown upgrade id.
        /// </summary>
        [field: NonSerialized] public Building Building { get; set; }
        [SerializeField]
        private BuildingUpgrade[] refUpgrades = null;
        
        /// <summary>
        /// False both before Init and when the building has no upgrade templates, since Init then
        /// leaves Upgrades null.
        /// </summary>
        public bool HasUpgrades => Upgrades != null;
        public UpgradeNeed Need { get; private set; }
        public UpgradeHealthImpact HealthImpact { get; private set; }
        public UpgradeMoralImpact MoralImpact { get; private set; }
        public UpgradeUnlockProduction UnlockProduction { get; private set; }
        /// <summary>
        /// Two slots created in Init, one for each resource index 0 and 1.
        /// </summary>
        private List<UpgradeProduction> Production;
        public Dictionary<string, BuildingUpgrade> Upgrades { get; protected set; }
        /// <summary>
        /// Static and shared by every building; it stays null until InitUpgradeIds runs, and
        /// AddUpgradeId depends on it.
        /// </summary>
        public static List<string> UpgradeIds { get; private set; }

        #region Production

        /// <summary>
        /// The boost starts at 0 and changes only by deltas, with no clamping. Example: Increase(1)
        /// gives 1 and raises the event, Increase(0) returns early, and Decrease(1) brings it back
        /// to 0.
        /// </summary>
        public class UpgradeProduction
        {
            public event Action OnBoostProductionChanged = () => { };
            
            public float BoostProductionPercentage { get; private set; }

            public void DecreaseBoostProduction(float boostToRemove)
            {
                if (boostToRemove == 0)
                {
                    return;
                }
                ChangeBoostProduction(BoostProductionPercentage - boostToRemove);
            }

            public void IncreaseBoostProduction(float boostToAdd)
            {
                if (boostToAdd == 0)
                {
                    return;
                }
                ChangeBoostProduction(BoostProductionPercentage + boostToAdd);
            }
            
            private void ChangeBoostProduction(float newBoostProduction)
            {
                // Keeps the event from firing when the arithmetic leaves the value unchanged.
                if (BoostProductionPercentage == newBoostProduction)
                {
                    return;
                }

                BoostProductionPercentage = newBoostProduction;
                OnBoostProductionChanged();
            }
        }

        #endregion

        #region Need

        /// <summary>
        /// Uses the same delta scheme for the need reduction: an effect that adds 0.03 and later
        /// removes 0.03 returns the value to where it was.
        /// </summary>
        public class UpgradeNeed
        {
            public event Action OnReduceNeedChanged = () => { };
            
            public float ReduceNeedPercentage { get; private set; }

            public void DecreaseReduceNeed(float reduceToRemove)
            {
                if (reduceToRemove == 0)
                {
                    return;
                }
                ChangeReduceNeed(ReduceNeedPercentage - reduceToRemove);
            }

            public void IncreaseReduceNeed(float reduceToAdd)
            {
                if (reduceToAdd == 0)
                {
                    return;
                }
                ChangeReduceNeed(ReduceNeedPercentage + reduceToAdd);
            }

            private void ChangeReduceNeed(float newReduceNeeds)
            {
                if (ReduceNeedPercentage == newReduceNeeds)
                {
                    return;
                }

                ReduceNeedPercentage = newReduceNeeds;
                OnReduceNeedChanged();
            }
        }

        #endregion

        #region HealthImpact

        /// <summary>
        /// Uses the same delta scheme for health impact; WorkConditionBuildingUpgrade and
        /// ReduceHealthImpactUpgradeEffect add to it.
        /// </summary>
        public class UpgradeHealthImpact
        {
            public event Action OnHealthImpactChanged = () => { };
            
            public float HealthImpactPercentage { get; private set; }

            public void DecreaseHealthImpact(float reduceToRemove)
            {
                if (reduceToRemove == 0)
                {
                    return;
                }
                ChangeHealthImpact(HealthImpactPercentage - reduceToRemove);
            }

            public void IncreaseHealthImpact(float reduceToAdd)
            {
                if (reduceToAdd == 0)
                {
                    return;
                }
                ChangeHealthImpact(HealthImpactPercentage + reduceToAdd);
            }

            private void ChangeHealthImpact(float newReduceHealthImpact)
            {
                if (HealthImpactPercentage == newReduceHealthImpact)
                {
                    return;
                }

                HealthImpactPercentage = newReduceHealthImpact;
                OnHealthImpactChanged();
            }
        }

        #endregion

        #region MoralImpact

        /// <summary>
        /// Uses the same delta scheme for moral impact; WorkConditionBuildingUpgrade and
        /// ReduceMoralImpactUpgradeEffect add to it.
        /// </summary>
        public class UpgradeMoralImpact
        {
            public event Action OnMoralImpactChanged = () => { };
            
            public float MoralImpactPercentage { get; private set; }

            public void DecreaseMoralImpact(float reduceToRemove)
            {
                if (reduceToRemove == 0)
                {
                    return;
                }
                ChangeMoralImpact(MoralImpactPercentage - reduceToRemove);
            }

            public void IncreaseMoralImpact(float reduceToAdd)
            {
                if (reduceToAdd == 0)
                {
                    return;
                }
                ChangeMoralImpact(MoralImpactPercentage + reduceToAdd);
            }

            private void ChangeMoralImpact(float newReduceMoralImpact)
            {
                if (MoralImpactPercentage == newReduceMoralImpact)
                {
                    return;
                }

                MoralImpactPercentage = newReduceMoralImpact;
                OnMoralImpactChanged();
            }
        }

        #endregion

        #region UnlockProduction

        /// <summary>
        /// Unlike the other modifiers, this is a single flag that starts true, and activating it
        /// when it is already active raises no event. Because it is not a count, one deactivation
        /// turns it off no matter how many activations came before.
        /// </summary>
        public class UpgradeUnlockProduction
        {
            public event Action OnUnlockProductionChanged = () => { };
            
            public bool UnlockProductionState { get; private set; } = true;
            
            public void ActivateUnlockProduction()
            {
                ChangeUnlockProduction(true);
            }

            public void DeactivateUnlockProduction()
            {
                ChangeUnlockProduction(false);
            }

            private void ChangeUnlockProduction(bool state)
            {
                if (UnlockProductionState == state)
                {
                    return;
                }

                UnlockProductionState = state;
                OnUnlockProductionChanged();
            }
        }

        #endregion

        #region Line

        public void Init()
        {
            // The modifiers are created before the upgrades, because upgrade Init overrides change
            // them right away.
            Production = new List<UpgradeProduction>();
            Production.Add(new UpgradeProduction());
            Production.Add(new UpgradeProduction());
            
            Need = new UpgradeNeed();
            HealthImpact = new UpgradeHealthImpact();
            MoralImpact = new UpgradeMoralImpact();
            UnlockProduction = new UpgradeUnlockProduction();

            // With no templates, Upgrades stays null, which HasUpgrades and Serialize treat as a
            // building without upgrades; the modifiers are still created.
            if (refUpgrades == null || refUpgrades.Length == 0)
            {
                Upgrades = null;
                return;
            }
            
            Upgrades = new Dictionary<string, BuildingUpgrade>(refUpgrades.Length);
            for (int i = 0; i < refUpgrades.Length; i++)
            {
                // Each template is cloned as its own concrete type, linked back to this container
                // before Init, and keyed by Id; Dictionary.Add throws if two templates share an
                // Id.
                BuildingUpgrade newInstance = refUpgrades[i].CreateInstance();
                newInstance.Copy(refUpgrades[i]);
                newInstance.BuildingUpgrades = this;
                newInstance.Init();
                Upgrades.Add(newInstance.Id, newInstance);
            }
        }

        /// <summary>
        /// Valid indexes are 0 and 1; any other index throws from the list indexer.
        /// </summary>
        public UpgradeProduction GetProductionAtIndex(int resourceIndex = 0)
        {
            return Production[resourceIndex];
        }

        #endregion

        #region Static Utility

        public static void AddUpgradeId(string newUpgradeId)
        {
            // Duplicates are ignored, since every instance of the same upgrade registers its id
            // again in Init.
            if (UpgradeIds.Contains(newUpgradeId))
            {
                return;
            }

            UpgradeIds.Add(newUpgradeId);
        }

        /// <summary>
        /// Dev console command that relocks the highest unlocked level of an upgrade; each check
        /// logs an error and stops before anything changes.
        /// </summary>
        [DevConsoleCommand("BuildingUpgradeLock")]
        public static void DBG_BuildingLockUpgrade([StringConverter(typeof(Building.StringToBuiltBuildingIdConverter))] string buildingId, [StringConverter(typeof(StringToUpgradeIdConverter))] string upgradeId)
        {
            if (buildingId == string.Empty)
            {
                DebugManager.Instance.LogDevConsoleError("The buildingId is empty => Abort.");
                return;
            }

            Kingdom.Run.Building.Building building = TownManager.Instance.BuildingOwner.GetBuildingById(buildingId);
            if (building == null)
            {
                DebugManager.Instance.LogDevConsoleError($"The building {buildingId} does not exists.");
                return;
            }

            if (!building.BuildingUpgrades.HasUpgrades)
            {
                DebugManager.Instance.LogDevConsoleError($"The building {buildingId} does not have upgrades.");
                return;
            }
            if (!building.BuildingUpgrades.Upgrades.ContainsKey(upgradeId))
            {
                DebugManager.Instance.LogDevConsoleError($"Can't find the upgrade {upgradeId} in building {buildingId}.");
                return;
            }

            // CurrentLevel -1 means nothing is unlocked; otherwise it is the index to lock.
            // Example: CurrentLevel 2 locks UpgradeLevels[2].
            int lastUnlockedLevel = building.BuildingUpgrades.Upgrades[upgradeId].CurrentLevel;
            if (lastUnlockedLevel == -1)
            {
                DebugManager.Instance.LogDevConsoleError($"The upgrade {upgradeId} of building {buildingId} is fully locked.");
                return;
            }
            building.BuildingUpgrades.Upgrades[upgradeId].UpgradeLevels[lastUnlockedLevel].Lock();
            DebugManager.Instance.LogDevConsole($"Successfully locked upgrade {upgradeId} level {lastUnlockedLevel} of building {buildingId}.");
        }

        /// <summary>
        /// Dev console command that unlocks the next level of an upgrade; forceUnlock is passed to
        /// TryUnlock, and a false result is logged as a warning.
        /// </summary>
        [DevConsoleCommand("BuildingUpgradeUnlock")]
        public static void DBG_BuildingUnlockUpgrade([StringConverter(typeof(Building.StringToBuiltBuildingIdConverter))] string buildingId, [StringConverter(typeof(StringToUpgradeIdConverter))] string upgradeId, bool forceUnlock = false)
        {
            if (buildingId == string.Empty)
            {
                DebugManager.Instance.LogDevConsoleError("The buildingId is empty => Abort.");
                return;
            }

            Kingdom.Run.Building.Building building = TownManager.Instance.BuildingOwner.GetBuildingById(buildingId);
            if (building == null)
            {
                DebugManager.Instance.LogDevConsoleError($"The building {buildingId} does not exists.");
                return;
            }

            if (!building.BuildingUpgrades.HasUpgrades)
            {
                DebugManager.Instance.LogDevConsoleError($"The building {buildingId} does not have upgrades.");
                return;
            }
            if (!building.BuildingUpgrades.Upgrades.ContainsKey(upgradeId))
            {
                DebugManager.Instance.LogDevConsoleError($"Can't find the upgrade {upgradeId} in building {buildingId}.");
                return;
            }

            // FindNextLevel returns -1 when the last level is already current.
            int nextLevelToUnlock = building.BuildingUpgrades.Upgrades[upgradeId].FindNextLevel();
            if (nextLevelToUnlock == -1)
            {
                DebugManager.Instance.LogDevConsoleError($"The upgrade {upgradeId} of building {buildingId} is fully unlocked.");
                return;
            }
            if (!building.BuildingUpgrades.Upgrades[upgradeId].UpgradeLevels[nextLevelToUnlock].TryUnlock(forceUnlock))
            {
                DebugManager.Instance.LogDevConsoleWarning($"Can't unlock next upgrade {upgradeId} of building {buildingId}, try forceUnlock.");
                return;
            }
            DebugManager.Instance.LogDevConsole($"Successfully unlocked upgrade {upgradeId} level {nextLevelToUnlock} of building {buildingId}.");
        }

        /// <summary>
        /// Must run before any upgrade Init, since AddUpgradeId adds to this list.
        /// </summary>
        public static void InitUpgradeIds()
        {
            UpgradeIds = new List<string>();
        }

        #endregion
        
        #region ISerializable

        public void Deserialize(ISerializedData serializedData)
        {
            BuildingUpgradesSerialized buildingUpgradesSerialized = serializedData as BuildingUpgradesSerialized;

            // A null array, which Serialize writes for a building without upgrades, loads nothing.
            if (buildingUpgradesSerialized.UpgradesSerialized != null)
            {
                for (int i = 0; i < buildingUpgradesSerialized.UpgradesSerialized.Length; i++)
                {
                    if (!Upgrades.ContainsKey(buildingUpgradesSerialized.UpgradesSerialized[i].Id))
                    {
                        TownManager.Instance.BuildingOwner.LogError(
                            $"Failed to deserialize upgrade {buildingUpgradesSerialized.UpgradesSerialized[i].Id} because the building {Building.Id} does not contain this upgrade.");
                        // An unknown id is skipped, so entries after it are still loaded.
                        continue;
                    }

                    // Entries are matched by Id, so the order of the saved entries does not
                    // matter.
                    Upgrades[buildingUpgradesSerialized.UpgradesSerialized[i].Id].Deserialize(buildingUpgradesSerialized.UpgradesSerialized[i]);
                }
            }
        }

        public ISerializedData Serialize()
        {
            // Written as a null array so Deserialize can tell there is nothing to restore.
            if (Upgrades == null)
            {
                return new BuildingUpgradesSerialized
                {
                    UpgradesSerialized = null
                };
            }
            
            BuildingUpgrade.BuildingUpgradeSerialized[] upgradesSerialized = new BuildingUpgrade.BuildingUpgradeSerialized[Upgrades.Count];
            int i = 0;
            // Entries follow the dictionary's enumeration order, which Deserialize does not depend
            // on.
            foreach (KeyValuePair<string,BuildingUpgrade> buildingUpgradePair in Upgrades)
            {
                upgradesSerialized[i] = buildingUpgradePair.Value.Serialize() as BuildingUpgrade.BuildingUpgradeSerialized;
                i++;
            }
            return new BuildingUpgradesSerialized
            {
                UpgradesSerialized = upgradesSerialized
            };
        }
        public class BuildingUpgradesSerialized : ISerializedData
        {
            public BuildingUpgrade.BuildingUpgradeSerialized[] UpgradesSerialized { get; set; }
        }

        #endregion

        #region StringToUpgradeIdConverter

        public class StringToUpgradeIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// A new copy is made on each read, so the console sees the ids that every building's
            /// upgrades have registered so far.
            /// </summary>
            protected override List<string> Entries => new List<string>(UpgradeIds);
        }

        #endregion
    }
}
