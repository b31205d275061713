/*
 * Collects every resource a building deals with. These are the resources it needs (from plain,
 * random-group and multiple-cost conditions), the ones it produces, and the unlock costs of its
 * locked slots and, with mentoring, of its student slots. UpdateResources rebuilds the shared list
 * from the building's current data, and GetRelatedResources returns a copy of that list.
 * UpdateResources must therefore run after ChangeBuilding before the list reflects the new
 * building. Entries are the town's own resource objects, looked up by id, with one entry per id.
 */
using System.Collections.Generic;
using UnityEngine;

using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Town;

namespace Kingdom.Run.Resource.RelatedResources
{
    public class BuildingRelatedResources : RelatedResources
    {
        #region Building
        public Kingdom.Run.Building.Building Building { get; private set; }

        /// <summary>
        /// Only stores the building; the list keeps the previous building's resources until
        /// UpdateResources is called.
        /// </summary>
        public void ChangeBuilding(Kingdom.Run.Building.Building newBuilding)
        {
            if (newBuilding == Building)
                return;

            Building = newBuilding;
        }
        #endregion

        #region Costs

        /// <summary>
        /// Returns null when no building is linked. Otherwise it returns a new array copied from
        /// the list, so callers can't change the list through it.
        /// </summary>
        public override Kingdom.Run.Resource.Resource[] GetRelatedResources()
        {
            if (Building == null)
                return null;

            return CurrentResources.ToArray();
        }

        /// <summary>
        /// Leaves the list untouched when no building is linked. Otherwise it clears the list and
        /// refills it in a fixed order: need, random, multiple, produced, slot costs, then student
        /// slot costs. Duplicate ids are skipped, so the first source that names a resource decides
        /// its position.
        /// </summary>
        public override void UpdateResources()
        {
            if (Building == null)
                return;

            CurrentResources.Clear();

            int i = 0;
            int j = 0;
            int k = 0;

            // The null-conditional chain treats a missing productions effect or need block as
            // having no conditions.
            List<ResourceProductionCondition> needConditions = Building.BuildingEffects.ProductionsEffects?.ResourceNeed?.NeedConditions;
            if (needConditions != null && needConditions.Count > 0)
            {
                for (i = 0; i < needConditions.Count; i++)
                {
                    AddRelatedResource(needConditions[i].ResourceCost.BaseResource.Resource);
                }
            }

            List<RandomResourceProductionCondition> randomResourceConditions = Building.BuildingEffects.ProductionsEffects?.ResourceNeed?.RandomResourceProductionConditions;
            if (randomResourceConditions != null && randomResourceConditions.Count > 0)
            {
                for (i = 0; i < randomResourceConditions.Count; i++)
                {
                    // Only random conditions whose resource is a ResourceGroup add anything, and
                    // they add each grouped resource rather than the group itself; a random
                    // condition on a single resource adds nothing.
                    if (randomResourceConditions[i].ResourceCost.BaseResource.Resource is ResourceGroup resourceGroup)
                    {
                        foreach (Kingdom.Run.Resource.Resource resource in resourceGroup.GroupedResources)
                        {
                            AddRelatedResource(resource);
                        }
                    }
                }
            }

            List<MultipleResourceProductionCondition> multipleResourceConditions = Building.BuildingEffects.ProductionsEffects?.ResourceNeed?.MultipleNeedConditions;
            if (multipleResourceConditions != null && multipleResourceConditions.Count > 0)
            {
                for (i = 0; i < multipleResourceConditions.Count; i++)
                {
                    foreach (ResourceCostWithBonus cost in multipleResourceConditions[i].ResourceCosts)
                    {
                        AddRelatedResource(cost.BaseResource.Resource);
                    }
                }
            }

            ResourceAmountWithBonus[] resources = Building.BuildingEffects.ProductionsEffects?.ResourceProduction?.ProduceEffect?.ResourcesProduce;
            if (resources != null && resources.Length > 0)
            {
                for (i = 0; i < resources.Length; i++)
                {
                    AddRelatedResource(resources[i].BaseResource.Resource);
                }
            }
            
            ResourceCost[] costsArray = null;

            if (Building.BuildingSlots != null && Building.BuildingSlots.Length > 0)
            {
                for (j = 0; j < Building.BuildingSlots.Length; j++)
                {
                    // Unlocked or null slots are skipped, so their unlock costs are not listed.
                    if (Building.BuildingSlots[j] != null && Building.BuildingSlots[j].IsLocked)
                    {
                        costsArray = Building.BuildingSlots[j].UnlockCosts?.Costs;

                        if (costsArray != null && costsArray.Length > 0)
                        {
                            for (k = 0; k < costsArray.Length; k++)
                            {
                                AddRelatedResource(costsArray[k].Resource);
                            }
                        }
                    }
                }
            }

            StudentSlot[] studentSlots = null;

            // Student slots are read only when the building has mentoring. Any single slot may be
            // null and is skipped through the null-conditional chain.
            if(Building.HasMentoring && Building.StudentSlotsGroups != null && Building.StudentSlotsGroups.Length > 0)
            {
                //Student slot

                for(j = 0; j < Building.StudentSlotsGroups.Length; j++)
                {
                    studentSlots = Building.StudentSlotsGroups[j].StudentSlots;

                    if(studentSlots != null && studentSlots.Length > 0)
                    {
                        for(i = 0; i < studentSlots.Length; i++)
                        {
                            costsArray = studentSlots[i]?.UnlockCosts?.Costs;

                            if (costsArray != null && costsArray.Length > 0)
                            {
                                for (k = 0; k < costsArray.Length; k++)
                                {
                                    AddRelatedResource(costsArray[k].Resource);
                                }
                            }
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// A null resource is logged as a warning with the building id, where the base class skips
        /// it without a message. The stored entry is the town's resource fetched by id, not the
        /// object passed in.
        /// </summary>
        protected override void AddRelatedResource(Kingdom.Run.Resource.Resource resource)
        {
            if (resource == null)
            {
                TownManager.Instance.BuildingOwner.LogWarning("Trying to get a null resource related to building " + Building.Id);
                return;
            }

            if (!HasResource(resource))
            {
                CurrentResources.Add(GetResource(resource.Id));
            }
        }

        private Resource GetResource(string resourceId)
        {
            return TownManager.Instance.ResourcesOwner.GetResourceById(resourceId);
        }

        #endregion
    }
}
