/*
 * Tracks which resource ids a linked building produces, and shows a pooled resource bubble for a
 * resource change only when one of the changed resources is among them. ChangeBuilding sets the
 * building and rebuilds the produced-id set. The base class subscribes ShowCost to a parent
 * display's change event, so the set must be current before those events arrive. InitUsedResources
 * can also gather the building's need conditions (plain, random and multiple) into a separate set
 * of used ids.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using TPLib;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Application.Generic.Pool;

namespace Kingdom.Run.Resource.Display
{
    public class BuildingResourceProductionBubbleDisplayer : ResourceBubbleDisplayer
    {
        #region Linked building
        public Building.Building LinkedBuilding { get; protected set; }

        /// <summary>
        /// Replaces the building and rebuilds producedResourcesIds straight away, so a null
        /// building leaves the produced set empty.
        /// </summary>
        public void ChangeBuilding(Building.Building newBuilding)
        {
            LinkedBuilding = newBuilding;

            InitProducedResources();
        }
        #endregion

        #region Resources
        private bool showProduction = true;

        private HashSet<string> usedResourcesIds = new HashSet<string>();
        private HashSet<string> producedResourcesIds = new HashSet<string>();


        /// <summary>
        /// Clears the produced ids, then refills them from the building's produce effect. A missing
        /// produce effect, or a null or empty ResourcesProduce array, leaves the set empty. The
        /// Contains check stores each id once, so two entries that produce the same resource give
        /// one id.
        /// </summary>
        protected void InitProducedResources()
        {
            producedResourcesIds.Clear();

            if (LinkedBuilding != null && LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null)
            {
                ResourceAmountWithBonus[] resources = LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce;

                if (resources != null && resources.Length > 0)
                {
                    for (int i = 0; i < resources.Length; i++)
                    {
                        if (!producedResourcesIds.Contains(resources[i].BaseResource.Resource.Id))
                        {
                            producedResourcesIds.Add(resources[i].BaseResource.Resource.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the id of every resource the building can consume: first from the random
        /// conditions, then from each cost of every multiple-need condition, then from the plain
        /// need conditions. AddUsedResource keeps one entry per id, so a resource named in several
        /// conditions is stored once.
        /// </summary>
        protected void InitUsedResources()
        {
            usedResourcesIds.Clear();

            if (LinkedBuilding != null)
            {
                string usableResourceId = string.Empty;

                //Need
                BuildingProductionEffects.BuildingResourceNeed resourceNeed = LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceNeed;

                if (resourceNeed.RandomResourceProductionConditions.Count > 0)
                {
                    //If the building is not a simple stock, but have a random condition we want to show the possibility to have a random resource added
                    for (int i = 0; i < resourceNeed.RandomResourceProductionConditions.Count; i++)
                    {
                        usableResourceId = resourceNeed.RandomResourceProductionConditions[i].ResourceCost.BaseResource.Resource.Id;

                        AddUsedResource(usableResourceId);
                    }
                }

                if(resourceNeed.MultipleNeedConditions.Count > 0)
                {
                    //We want to show each resource possible when the building has multiple needed resources !
                    for (int i = 0; i < resourceNeed.MultipleNeedConditions.Count; i++)
                    {
                        ResourceCostWithBonus[] resourceCosts = resourceNeed.MultipleNeedConditions[i].ResourceCosts;

                        for (int j = 0; j < resourceCosts.Length; j++)
                        {
                            AddUsedResource(resourceCosts[j].BaseResource.Resource.Id);
                        }
                    }
                }

                if(resourceNeed.NeedConditions.Count > 0)
                {
                    for (int i = 0; i < resourceNeed.NeedConditions.Count; i++)
                    {
                        usableResourceId = resourceNeed.NeedConditions[i].ResourceCost.BaseResource.Resource.Id;

                        AddUsedResource(usableResourceId);
                    }
                }
            }
        }
        #endregion

        #region Show bubble
        /// <summary>
        /// Shows the whole costs array as a single bubble as soon as any entry's resource is one
        /// the building produces, then returns, so at most one bubble appears per call. If no entry
        /// matches, nothing is shown. For example, with costs [wood, gold] and a building that
        /// produces gold, the second entry triggers one bubble that lists both.
        /// </summary>
        protected override void ShowCost(ResourceAmount[] costs)
        {
            if (LinkedBuilding == null)
                return;

            for(int i = 0; i < costs.Length; i++)
            {
                if (showProduction && producedResourcesIds.Contains(costs[i].Resource.Id))
                {
                    PoolLinker.Instance.ResourceBubblePool.ShowBubble(costs, OverrideFollowDatas ? this.FollowDatas : null);

                    return;
                }
            }
        }

        private void AddUsedResource(string resourceId)
        {
            if(!usedResourcesIds.Contains(resourceId))
            {
                usedResourcesIds.Add(resourceId);
            }
        }
        #endregion
    }
}
