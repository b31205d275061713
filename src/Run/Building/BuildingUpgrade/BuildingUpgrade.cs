/*
 * Defines a leveled building upgrade as an editor asset whose template data is cloned into runtime
 * instances. Init adds the upgrade's id to the shared id list, which
 * BuildingUpgrades.InitUpgradeIds must have created first. It then builds one
 * BuildingLeveledUpgrade per template level, each linked back to this upgrade and given its index.
 * CurrentLevel starts at -1, meaning no level is unlocked. Saving stores the id and current level,
 * and loading unlocks levels 0 through the saved level in ascending order.
 */
using System;
using Framework.Save;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingUpgrade
{
    [CreateAssetMenu(fileName = "Building Upgrade 01", menuName = "Kingdom/Building/New BuildingUpgrade", order = 0)]
    public class BuildingUpgrade : SerializedScriptableObject, ISerializable
    {
        [field: SerializeField] private string refId = null;
        [field: SerializeField] private BuildingLeveledUpgrade[] refUpgradeLevels = null;
        
        /// <summary>
        /// Static, so one subscriber hears level changes from every upgrade instance; the empty
        /// handler lets it be raised without a null check.
        /// </summary>
        public static event Action<BuildingUpgrade> OnLevelChanged = _ => { };
        
        public BuildingUpgrades BuildingUpgrades { get; set; }
        public string DescriptionLocaKey => $"Building_Upgrade_Description_{Id}";
        /// <summary>
        /// With 3 levels this is true only at level 2; with no levels, 0 - 1 = -1 equals the
        /// initial CurrentLevel, so it is true from the start.
        /// </summary>
        public bool HasReachedMaxLevel => CurrentLevel == UpgradeLevels.Length - 1;
        public string Id => refId;
        public string NameLocaKey => $"Building_Upgrade_Name_{Id}";
        public BuildingLeveledUpgrade[] UpgradeLevels { get; private set; }

        #region Upgrades

        public int CurrentLevel { get; private set; } = -1;

        public event Action OnCurrentLevelChanged = () => { };

        public virtual void Copy(BuildingUpgrade upgradeToCopy)
        {
            // Assigning the array copies its reference, so the instance shares the template's
            // level array; Init builds the per-instance level copies from it.
            refUpgradeLevels = upgradeToCopy.refUpgradeLevels;
            refId = upgradeToCopy.refId;
        }

        public virtual BuildingUpgrade CreateInstance()
        {
            return CreateInstance<BuildingUpgrade>();
        }

        public virtual void Init()
        {
            BuildingUpgrades.AddUpgradeId(Id);
            
            UpgradeLevels = new BuildingLeveledUpgrade[refUpgradeLevels.Length];
            for (int i = 0; i < refUpgradeLevels.Length; i++)
            {
                UpgradeLevels[i] = new BuildingLeveledUpgrade();
                UpgradeLevels[i].Copy(refUpgradeLevels[i]);
                // The back-reference and index are set before the level's Init runs.
                UpgradeLevels[i].BuildingUpgrade = this;
                UpgradeLevels[i].LevelIndex = i;
                UpgradeLevels[i].Init();
            }
        }

        public int FindNextLevel()
        {
            // Example with 3 levels: CurrentLevel -1 gives 0, 1 gives 2, and 2 gives -1, which
            // callers read as fully unlocked.
            if (CurrentLevel >= UpgradeLevels.Length - 1)
            {
                return -1;
            }
            return CurrentLevel + 1;
        }

        public void SetCurrentLevel(int newCurrentLevel)
        {
            // Setting the same level again raises no events.
            if (newCurrentLevel == CurrentLevel)
            {
                return;
            }
            CurrentLevel = newCurrentLevel;
            OnCurrentLevelChanged();
            OnLevelChanged(this);
        }

        public void Deserialize(ISerializedData serializedData)
        {
            BuildingUpgradeSerialized buildingUpgradeSerialized = serializedData as BuildingUpgradeSerialized;
            
            for (int i = 0; i < UpgradeLevels.Length; i++)
            {
                // A saved Level of 1 force-unlocks levels 0 and 1; a saved -1 unlocks nothing.
                if (i <= buildingUpgradeSerialized.Level)
                {
                    UpgradeLevels[i].TryUnlock(true);
                }
            }
        }

        public ISerializedData Serialize()
        {
            return new BuildingUpgradeSerialized
            {
                Id = Id,
                Level = CurrentLevel
            };
        }

        #endregion

        #region Serialized

        public class BuildingUpgradeSerialized : ISerializedData
        {
            public string Id { get; set; }
            public int Level { get; set; }
        }

        #endregion
    }
}
