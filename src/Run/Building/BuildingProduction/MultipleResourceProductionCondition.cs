/*
 * Requires a worker slot to pay several resource costs at once, each cost adjusted by bonuses
 * through ResourceCostWithBonus. Init initializes every cost, registers this condition on the
 * resource need list, and builds the resource-group filter read later by GetProductionEffectData.
 * IsConditionMet checks whether every cost is payable. ApplyCondition then takes each final amount
 * from the town stock, logs it, and raises both the shared resource-used trigger and this
 * condition's own event. RefreshCondition reports the expected consumption per resource.
 * AddConditionEvent hooks every cost's resource change so shifts in availability reach
 * TriggerOnCanProduceChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdom.Application.Formula;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{

    public class MultipleResourceProductionCondition : BuildingProductionCondition, IProductionEffectDataContainer
    {
        #region CONSTANTS
        public static class Constants
        {
            public const string Id = "MultipleResource";
        }
        #endregion

        #region SERIALIZE FIELDS
        [SerializeField]
        private ResourceCostWithBonus[] resourceCosts;
        #endregion

        #region EVENTS
        /// <summary>
        /// Starts with an empty handler, so invoking it needs no subscribers. It receives the
        /// worker's villager and the amounts taken, in resourceCosts order.
        /// </summary>
        public event Action<Villager.Villager, ResourceAmount[]> OnWorkerResourcesConsumed = (_, _) =>{ };
        #endregion

        /// <summary>
        /// Set by FilterByResourceGroup during Init and null before that.
        /// </summary>
        private Resource.Resource[] filterByResourceGroups;
        
        #region PROPERTIES
        public override string Id => Constants.Id;
        public override string LocalizedDesc { get; }
        public ResourceCostWithBonus[] ResourceCosts => resourceCosts;
        public Resource.Resource[] FilterByResourceGroups => filterByResourceGroups;
        #endregion

        #region METHODS
        public override void AddConditionEvent()
        {
            // Calling this again adds a second subscription per resource, because C# events keep
            // duplicate handlers.
            foreach (ResourceCostWithBonus cost in resourceCosts)
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(cost.BaseResource.Resource.Id).OnResourceChanged += TriggerOnCanProduceChanged;
        }
        public override void ApplyCondition(WorkerSlot workerSlot)
        {
            TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} is trying to apply the MultipleResourceProductionCondition in {workerSlot.Building.Id}...");
            base.ApplyCondition(workerSlot);
            // Payment starts only once IsConditionMet reports that every cost is payable.
            if (!IsConditionMet(workerSlot))
                return;
            ResourceAmount[] resourceAmounts = new ResourceAmount[resourceCosts.Length];
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < resourceCosts.Length; i++)
            {
                ResourceCostWithBonus resourceCost = resourceCosts[i];
                // The final amount is computed once per cost and reused for spending, for the
                // recorded amount and for the log, so all three agree.
                int resourceAmount = resourceCost.GetFinalAmount(workerSlot);
                TPSingleton<TownManager>.Instance.ResourcesOwner.UseResource(resourceCost.BaseResource.Resource.Id, resourceAmount);
                resourceAmounts[i] = new ResourceAmount(resourceCost.BaseResource.Resource, resourceAmount);
                stringBuilder.AppendLine($"The slot {workerSlot.GetType().Name} is applying the MultipleResourceProductionCondition in {workerSlot.Building.Id} and took {resourceAmount} {resourceCost.BaseResource.Resource.Id}.");
            }
            TPSingleton<TownManager>.Instance.BuildingOwner.Log(stringBuilder.ToString());
            BuildingProductionConditions.TriggerOnResourceUsed(workerSlot, resourceAmounts);
            // Villager may be null here, in which case the event receives null.
            OnWorkerResourcesConsumed?.Invoke(workerSlot?.Villager, resourceAmounts);
        }
        public override void Init()
        {
            base.Init();
            foreach (ResourceCostWithBonus resourceCost in resourceCosts)
                resourceCost.Init();
            BuildingProductionConditions.BuildingProductionEffects.ResourceNeed.MultipleNeedConditions.Add(this);
            // Runs after the costs are initialized.
            FilterByResourceGroup();
        }
        private void FilterByResourceGroup()
        {
            Resource.Resource[] resources = resourceCosts.Select(resourceCostWithBonus => resourceCostWithBonus.BaseResource.Resource).ToArray();
            // The town's resource owner turns the cost resources into the list read by
            // GetProductionEffectData. Entries in that list may be ResourceGroup instances.
            filterByResourceGroups = TPSingleton<TownManager>.Instance.ResourcesOwner.FilterByResourceGroups(resources);
        }
        public override bool IsConditionMet(WorkerSlot workerSlot)
        {
            // Fails at the first cost that isn't payable. An empty resourceCosts counts as met.
            foreach (ResourceCostWithBonus resourceCost in resourceCosts)
            {
                if (!resourceCost.IsPayable(workerSlot))
                    return false;
            }
            return true;
        }
        public override void RefreshCondition(WorkerSlot workerSlot)
        {
            foreach (ResourceCostWithBonus resourceCost in resourceCosts)
            {
                // IsConditionMet is evaluated again for each cost, so all costs switch together.
                // Either every resource gets its final amount, or every resource gets int.MinValue
                // in place of a computed amount.
                int finalAmount = workerSlot.Villager != null && IsConditionMet(workerSlot) ? resourceCost.GetFinalAmount(workerSlot) : int.MinValue;
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceCost.BaseResource.Resource.Id).ChangeProduction(
                    workerSlot,
                    Resource.ResourceProduction.ResourceProductionType.BuildingConsumption,
                    workerSlot.GetResourceProduction(-finalAmount));
            }
        }
        public ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
        {
            List<ProductionEffectData> dataList = new List<ProductionEffectData>();
            // The skill is taken from the first cost and shared by every entry. An empty
            // resourceCosts throws here on the index.
            resourceCosts[0].GetSkill(workerSlot, out Stat.Stat skill);
            for (var i = 0; i < filterByResourceGroups.Length; i++)
            {
                Resource.Resource filterByResourceGroup = filterByResourceGroups[i];
                ResourceGroup resourceGroup = filterByResourceGroup as ResourceGroup;
                // A group entry becomes one MultipleResourceProductionEffectData listing each
                // grouped resource with the amount its matching cost needs.
                if (resourceGroup != null)
                {
                    List<MultipleResourceProductionEffectData.ResourceAndValue> resourceAndValues = new List<MultipleResourceProductionEffectData.ResourceAndValue>();
                    foreach (Resource.Resource resourceFromGroupedResource in resourceGroup.GroupedResources)
                    {
                        // First throws if a grouped resource has no cost with the same Id.
                        ResourceCostWithBonus cost = resourceCosts.First(x => x.BaseResource.Resource.Id == resourceFromGroupedResource.Id);
                        // Without a slot the needed value is 0.
                        int neededValue = workerSlot != null ? cost.GetFinalAmount(workerSlot) : 0;
                        var resourceAndValue = new MultipleResourceProductionEffectData.ResourceAndValue()
                        {
                            Resource = resourceFromGroupedResource,
                            NeededValue = neededValue,
                        };
                        resourceAndValues.Add(resourceAndValue);
                    }
                    // The group entry's own value is 0; the amounts live in its resource list.
                    dataList.Add(new MultipleResourceProductionEffectData(0, resourceGroup, resourceAndValues.ToArray()));
                    continue;
                }
                // A plain resource maps to the cost with the same Id. Its range is the bonus range
                // only when UseBonusRange is set, otherwise Vector2.zero.
                ResourceCostWithBonus resourceCost = resourceCosts.First(x => x.BaseResource.Resource.Id == filterByResourceGroup.Id);
                var resourceProductionEffectData =
                    new ResourceProductionEffectData(workerSlot != null ? resourceCost.GetFinalAmount(workerSlot) : 0, resourceCost.BaseResource.Resource)
                    {
                        BaseValue = resourceCost.GetBase(),
                        Range = resourceCost.UseBonusRange ? resourceCost.SkillBonusRangeWithModifier : Vector2.zero,
                        Skill = skill,
                        TooltipComputationLinesInterpreter = resourceCost.TooltipComputationLinesInterpreter
                    };
                dataList.Add(resourceProductionEffectData);
            }

            return dataList.ToArray();
        }

        #endregion

    }
}
