/*
 * Moves the town camera to the world position of the building whose Id matches the serialized
 * building. Nothing happens if no building is set or none matches.
 */
using UnityEngine;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingWorld;
using TPLib;
using Kingdom.Run.Town;
using System.Linq;

namespace Kingdom.Run.Tutorial.TutorialEffect
{
    public class TutorialGoToBuildingEffect : TutorialEffect
    {
        [SerializeField]
        private Building.Building building;

        public override void TriggerEffect()
        {
            if (building == null)
                return;

            // Compares Ids rather than references, so it finds the world entry whose RefBuilding
            // carries the same Id. FirstOrDefault yields null when the town has no such building.
            BuildingWorld buildingWorld = TPSingleton<TownView>.Instance.TownWorld.BuildingsWorld.FirstOrDefault(buildingWorld => buildingWorld.RefBuilding.Id == building.Id);
            if (buildingWorld != null)
            {
                TPSingleton<TownView>.Instance.TownCamera.GoToPosition(buildingWorld.BuildingPosition);
            }
        }
    }
}
