/*
 * Base for conditions that track buildings by id. Init clears or creates two sets.
 * TargetedBuildingsIds is filled from the inspector list or from the town's building owner.
 * BuildingsMatchingConditions is grown and shrunk by subclasses as events arrive. Subclasses
 * compare the sizes of the two sets in CheckConditionMet and can widen targeting by overriding
 * IsBuildingTargeted. Only the met flag and the matching ids are saved; targets are rebuilt on
 * every Init.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Save;
using Kingdom.Run.Building;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public abstract class BuildingCondition : ObjectiveCondition, ISerializable
    {
        [SerializeField] private Building.Building[] targetedBuildings;

        [SerializeField] private bool targetAllLegalBuildings;
        [SerializeField] private bool targetAllIllegalBuildings;
        
        /// <summary>
        /// A missing or empty inspector list means targets come from the legal and illegal flags
        /// instead of an explicit list.
        /// </summary>
        public bool AllBuildingsTargeted => targetedBuildings == null || targetedBuildings.Length == 0;
        
        public virtual bool CanSelectTargetedBuildings => true;
        public virtual bool CanSelectLegalBuildings => true;
        public virtual bool CanSelectIllicitBuildings => true;

        /// <summary>
        /// Buildings checked and or currently matching conditions 
        /// </summary>
        public HashSet<string> BuildingsMatchingConditions { get; private set; }
        
        public HashSet<string> TargetedBuildingsIds { get; protected set; }

        public override void Init()
        {
            base.Init();
            
            // Existing sets are cleared rather than replaced, so the same instances are kept
            // across a repeated Init.
            if (BuildingsMatchingConditions != null)
                BuildingsMatchingConditions.Clear();
            else
                BuildingsMatchingConditions = new HashSet<string>();

            if (TargetedBuildingsIds != null)
                TargetedBuildingsIds.Clear();
            else
                TargetedBuildingsIds = new HashSet<string>();
            
            InitTargetedBuildingsIds();
        }

        protected virtual void InitTargetedBuildingsIds()
        {
            Building.Building[] buildings = null;
            BuildingOwner buildingDatabase = TPSingleton<TownManager>.Instance.BuildingOwner;
            if (AllBuildingsTargeted)
            {
                // Equal flags, both on or both off, select every building; with only
                // targetAllLegalBuildings on, LegalBuildings is used.
                if (targetAllIllegalBuildings == targetAllLegalBuildings)
                    buildings = buildingDatabase.Buildings.Values.ToArray();
                else
                {
                    if (targetAllIllegalBuildings)
                    {
                        Building.Building[] building = buildingDatabase.IllegalBuildings;
                        buildings = building;
                    }
                    
                    if (targetAllLegalBuildings)
                        buildings = buildingDatabase.LegalBuildings;
                }
            }
            else
            {
                buildings = targetedBuildings;
            }

            // The same building listed twice adds a single id, because the target collection is a
            // set.
            for (int i = 0; i < buildings.Length; i++)
            {
                TargetedBuildingsIds.Add(buildings[i].Id);
            }
        }

        protected virtual bool IsBuildingTargeted(Building.Building building)
        {
            return TargetedBuildingsIds.Contains(building.Id);
        }

        protected bool IsBuildingRegistered(string buildingId)
        {
            return BuildingsMatchingConditions.Contains(buildingId);
        }

        /// <summary>
        /// Checks membership first, so repeated registration of one id is harmless.
        /// </summary>
        protected void RegisterBuilding(string buildingId)
        {
            if (!IsBuildingRegistered(buildingId))
                BuildingsMatchingConditions.Add(buildingId);
        }

        protected void UnregisterBuilding(string buildingId)
        {
            if (IsBuildingRegistered(buildingId))
                BuildingsMatchingConditions.Remove(buildingId);
        }

        /// <summary>
        /// A null matching set is saved as a null id array.
        /// </summary>
        public override ISerializedData Serialize()
        {
            BuildingConditionSerialized data = new BuildingConditionSerialized
            {
                IsConditionMet = IsConditionMet,
                SavedBuildingsIds = BuildingsMatchingConditions?.ToArray(),
            };

            return data;
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            if (serializedData is BuildingConditionSerialized condition )
            {
                IsConditionMet = condition.IsConditionMet;
                // A null saved array leaves the current matching set as it is instead of clearing
                // it.
                if(condition.SavedBuildingsIds != null)
                    BuildingsMatchingConditions = new HashSet<string>(condition.SavedBuildingsIds); 
            }
        }

        public class BuildingConditionSerialized : ObjectiveConditionSerialized
        {
            public string[] SavedBuildingsIds { get; set; }
        }
    }
}
