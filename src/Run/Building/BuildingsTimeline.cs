/*
 * Ordered progression of buildings assembled from several BuildingsPath assets, with
 * CurrentBuildingLevel as the index of the next building to hand out. Init resolves every path
 * entry against the town's BuildingOwner, so Buildings is null until Init runs; only the level is
 * saved and restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Save;
using Sirenix.OdinInspector;
using TPLib;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Building
{
    [CreateAssetMenu(fileName = "Buildings Timeline", menuName = "Kingdom/Building/New Buildings Timeline", order = 0)]
    public class BuildingsTimeline : SerializedScriptableObject, ISerializable
    {
        [SerializeField] private string id;
        [SerializeField] private int startBuildingLevel;
        [SerializeField] private BuildingsPath[] buildingsPaths;


        public List<Building> Buildings { get; private set; }
        public int BuildingsCount => Buildings.Count;
        public int StartBuildingLevel => startBuildingLevel;
        public BuildingsPath[] BuildingsPaths => buildingsPaths;

        /// <summary>
        /// Ranges from 0 to BuildingsCount after Init; a value equal to the count means no building
        /// is left.
        /// </summary>
        public int CurrentBuildingLevel { get; set; }

        public string NameLocaKey => "BuildingsTimeline_Name_" + id;


        public bool CanGetNextBuilding()
        {
            return Buildings.Count > CurrentBuildingLevel;
        }

        public virtual void Copy(BuildingsTimeline buildingsTimeline)
        {
            id = buildingsTimeline.id;
            startBuildingLevel = buildingsTimeline.startBuildingLevel;
            // Only the configured fields are copied and the paths array is shared by reference,
            // not duplicated; Buildings and the level come from Init.
            buildingsPaths = buildingsTimeline.buildingsPaths;
        }

        public virtual BuildingsTimeline CreateInstance()
        {
            return CreateInstance<BuildingsTimeline>();
        }

        public Building GetNextBuilding()
        {
            if (CurrentBuildingLevel >= Buildings.Count)
                return null;
            
            return Buildings[CurrentBuildingLevel];
        }

        public int GetNextBuildingIndex()
        {
            // Example: with 3 buildings, level 1 gives 2 and level 3 stays 3.
            return Mathf.Min(CurrentBuildingLevel + 1, Buildings.Count);
        }

        public virtual void Init()
        {
            Buildings = new List<Building>();

            foreach (BuildingsPath path in buildingsPaths)
            {
                foreach (Building building in path.Buildings)
                {
                    // Templates are swapped for the BuildingOwner's instance with the same Id; ids
                    // it lacks are logged and skipped, which shifts later indices down.
                    Building newBuilding = TownManager.Instance.BuildingOwner.GetBuildingById(building.Id);

                    if (newBuilding != null)
                        Buildings.Add(newBuilding);
                    else
                        TownManager.Instance.BuildingOwner.LogWarning("We tried to add this building " + building.Id +
                                                                      " but it's not available in the Building Owner !");
                }
            }

            // The start level is clamped to the resolved count, so start 5 with 3 resolved
            // buildings gives 3. Init overwrites the level, so a restored value has to be applied
            // after it.
            CurrentBuildingLevel = Mathf.Min(startBuildingLevel, Buildings.Count);
        }


        public class BuildingsTimelineSerialized : ISerializedData
        {
            public int CurrentBuildingLevel { get; set; }
        }
        public void Deserialize(ISerializedData serializedData)
        {
            var btlSerialized = serializedData as BuildingsTimelineSerialized;

            // Data of another type is ignored, leaving the current level unchanged.
            if (btlSerialized == null)
                return;

            CurrentBuildingLevel = btlSerialized.CurrentBuildingLevel;
        }

        public ISerializedData Serialize()
        {
            return new BuildingsTimelineSerialized
            {
                CurrentBuildingLevel = CurrentBuildingLevel
            };
        }
    }
}
