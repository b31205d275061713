/*
 * Builds the list of resources related to a building for the popup, on an asset that holds the
 * current building. GetRelatedResources merges the configured upgrade resources, used only when
 * the building has upgrades, with the building's own related resources. It keeps the first
 * occurrence of each id and looks each resource up through the town's resource owner.
 */
using System.Collections.Generic;

using Sirenix.OdinInspector;

using UnityEngine;

using Kingdom.Run.Resource;
using TPLib;
using Kingdom.Run.Town;

namespace Kingdom.Run.Building.BuildingPopup
{
    [CreateAssetMenu(fileName = "Building Popup Related Resources", menuName = "Kingdom/Building/New BuildingPopupRelatedResources", order = 0)]
    public class BuildingPopupRelatedResources : SerializedScriptableObject
    {
        public Building Building { get; private set; }

        [SerializeField]
        private Resource.Resource[] upgradesResources;

        /// <summary>
        /// Reused buffer: each GetRelatedResources call clears it and returns its contents as a new
        /// array.
        /// </summary>
        private List<Resource.Resource> currentResources = new List<Resource.Resource>();

        public void ChangeBuilding(Building newBuilding)
        {
            if (newBuilding == this.Building)
                return;

            this.Building = newBuilding;
        }

        public Resource.Resource[] GetRelatedResources()
        {
            // Returns null, not an empty array, when no building is set.
            if (this.Building == null)
                return null;

            int i = 0;
            currentResources.Clear();

            if (this.Building.BuildingUpgrades.HasUpgrades
                && upgradesResources!=null && upgradesResources.Length >0)
            {
                for (i = 0; i < this.upgradesResources.Length; i++)
                {
                    AddRelatedResource(this.upgradesResources[i].Id);
                }
            }

            Resource.Resource[] buildingRelatedResources = this.Building.RelatedResources.GetRelatedResources();

            for (i = 0; i < buildingRelatedResources.Length; i++)
            {
                AddRelatedResource(buildingRelatedResources[i].Id);
            }

            return currentResources.ToArray();
        }

        private void AddRelatedResource(string resourceId)
        {
            // Duplicates are found by id, so a resource listed both as an upgrade resource and by
            // the building appears once, at its first position.
            if (HasResource(resourceId) == false)
            {
                currentResources.Add(GetResource(resourceId));
            }
        }

        private bool HasResource(string resourceId)
        {
            return currentResources.Find(aResource => aResource.Id == resourceId) != null;
        }

        private Resource.Resource GetResource(string resourceId)
        {
            // The stored entry is the one the town's resource owner returns for the id, not the
            // array entry that supplied the id.
            return TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceId);
        }
    }
}
