/*
 * Picks a villager class from weighted chances that depend on which buildings the town has built.
 * The settings choose the last entry in buildings whose building is built, or the first entry when
 * none is. That entry rolls a number from 0 to 1 and returns the first class whose chances value
 * is at or above the roll. Chances therefore act as rising cumulative thresholds, and a roll above
 * every threshold returns null.
 */
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Class
{
    [CreateAssetMenu(fileName = "Building Built Class Owner Setting 01", menuName = "Kingdom/Villager/Class/Setting/New BuildingBuiltClassOwnerSetting", order = 0)]
    public class BuildingBuiltClassOwnerSetting : SerializedScriptableObject
    {
        [SerializeField]
        private BuildingBuiltAndClassChances[] buildings;

        public Class GetRandomClass()
        {
            // Stays 0 when no building is built, so the first entry is the fallback.
            int indexClass = 0;
            for (int i = 0; i < buildings.Length; i++)
            {
                // The loop does not stop, so a later built entry wins over an earlier one.
                if (buildings[i].IsBuildingBuilt() == true)
                    indexClass = i;
            }

            return buildings[indexClass].GetRandomClass();
        }

        public class ClassChances
        {
            public float Chances => chances;

            public Class ClassToReturn => classToReturn;

            [SerializeField]
            private float chances;

            [SerializeField]
            private Class classToReturn;
        }
        public class BuildingBuiltAndClassChances
        {
            [SerializeField]
            private Building.Building buildingBuilt;

            [SerializeField]
            private ClassChances[] classChances;

            /// <summary>
            /// Reports false when no TownManager singleton exists.
            /// </summary>
            public bool IsBuildingBuilt() => TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(buildingBuilt.Id).IsBuilt;

            public Class GetRandomClass()
            {
                // Example with thresholds 0.5 and 1.0: a roll of 0.3 returns the first class and
                // 0.7 the second; the float Range includes both ends.
                float chance = Random.Range(0f, 1f);

                for (int i = 0; i < classChances.Length; i++)
                {
                    if (chance <= classChances[i].Chances)
                        return classChances[i].ClassToReturn;
                }

                return null;
            }
        }
    }
}
