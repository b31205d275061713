/*
 * Holds the scene's building worlds and initializes those whose building exists in the town
 * manager's building owner. It stops their build animations when the town view is left, and picks
 * a random built building whose encounter spawn holder has no child objects.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
    public class TownWorld : MonoBehaviour
    {
        [SerializeField] private BuildingWorld[] buildingsWorld;
        [SerializeField] private BuildingWorld castleLineFlatBuildingWorld;

        public BuildingWorld[] BuildingsWorld => buildingsWorld;

        public BuildingWorld CastleLineFlatBuildingWorld => castleLineFlatBuildingWorld;

        public EncounterSpawnHolder GetBuildingFreeEncounterSpawnHolder()
        {
            List<EncounterSpawnHolder> encounterHolders = new List<EncounterSpawnHolder>();

            for (int i = 0; i < buildingsWorld.Length; i++)
            {
                // A holder qualifies only when its building is built and the holder has no child
                // objects.
                if (buildingsWorld[i].IsBuildingBuilt() && buildingsWorld[i].EncounterSpawnHolder != null && buildingsWorld[i].EncounterSpawnHolder.transform.childCount == 0)
                {
                    encounterHolders.Add(buildingsWorld[i].EncounterSpawnHolder);
                }
            }

            if (encounterHolders.Count > 0)
            {
                // Random.Range with int bounds excludes the maximum, so any index from 0 to
                // Count-1 can be picked; the method returns null when nothing qualifies.
                return encounterHolders[Random.Range(0, encounterHolders.Count)];
            }

            return null;
        }

        protected void InitAllBuildingsWorld()
        {
            BuildingOwner buildingOwner = TPLib.TPSingleton<TownManager>.Instance.BuildingOwner;

            // Each owned building Id is matched against the worlds' RefBuilding.Id. Only the first
            // matching world is initialized, and worlds with no owned building stay uninitialized.
            // ElementAt walks the collection again for every i.
            int j = 0;

            for (int i = 0; i < buildingOwner.Buildings.Count; i++)
            {
                for (j = 0; j < buildingsWorld.Length; j++)
                {
                    if (buildingOwner.Buildings.ElementAt(i).Key == buildingsWorld[j].RefBuilding.Id)
                    {
                        buildingsWorld[j].Init();
                        break;
                    }
                }
            }
        }

        protected void Start()
        {
            InitAllBuildingsWorld();
            // The handler is subscribed only when a scene loader exists.
            if (TPLib.TPSingleton<SceneLoader>.Exist())
                TPLib.TPSingleton<SceneLoader>.Instance.OnTownLoaded += QuitTownView;
        }

        protected void QuitTownView(bool display)
        {
            // Only a false value, meaning the town view is being left, stops the build animations.
            if (display)
                return;

            for (int i = 0; i < buildingsWorld.Length; i++)
            {
                buildingsWorld[i].StopBuildAnimation();
            }
        }
    }
}
