/*
 * Implements a production condition whose cost is a number of single units drawn from the members
 * of a resource group, not from one resource. IsConditionMet compares the group resource's current
 * value with the amount that ResourceCostWithBonus computes for the slot. ApplyCondition re-checks
 * that, then spends the units one at a time across a shuffled list of members that still have
 * stock. It reports what it took, as negative ResourceAmounts, through
 * BuildingProductionConditions.TriggerOnResourceUsed and OnWorkerResourcesConsumed. Init only
 * registers the condition; resourceCost.Init runs in AddConditionEvent, which also hooks the group
 * resource's change event to TriggerOnCanProduceChanged.
 */
using System;
using System.Collections.Generic;

using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;

using TPLib;

using UnityEngine;



namespace Kingdom.Run.Building.BuildingProduction
{
    public class RandomResourceProductionCondition : BuildingProductionCondition, IProductionEffectDataContainer
    {
        public static class Constants
        {
            public const string Id = "RandomResource";
        }

        [SerializeField]
        private ResourceCostWithBonus resourceCost;

        public override string LocalizedDesc { get { return TPLib.Localization.Localizer.Get(DescriptionKey); } }

        public override string Id { get { return Constants.Id; } }

        public ResourceCostWithBonus ResourceCost { get { return resourceCost; } }

        /// <summary>
        /// Starts with a no-op handler, so the event holds a delegate even when nothing has
        /// subscribed.
        /// </summary>
        public event Action<Villager.Villager, ResourceAmount[]> OnWorkerResourcesConsumed = (_, _) => { };





        public override void AddConditionEvent ()
        {
            // The cost is initialized here rather than in Init: this sets up its formula and
            // SkillBonusRangeWithModifier, which GetFinalAmount and GetProductionEffectData read
            // later.
            resourceCost.Init();
            // The subscription is on the group resource's own id, so any change to the group's
            // value re-evaluates whether the building can produce.
            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceCost.BaseResource.Resource.Id).OnResourceChanged += TriggerOnCanProduceChanged;
        }

        public override void ApplyCondition (WorkerSlot workerSlot)
        {
            TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} is trying to apply the {nameof(RandomResourceProductionCondition)} in {workerSlot.Building.Id}...");
            base.ApplyCondition(workerSlot);
            // The condition is checked again right before spending, because stock may have changed
            // since the last refresh.
            if (!IsConditionMet(workerSlot))
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} failed to apply the {nameof(RandomResourceProductionCondition)} in {workerSlot.Building.Id} because the condition is not met.");
                return;
            }
            int finalAmount = GetResourceFinalAmount(workerSlot);
            TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} is applying the {nameof(RandomResourceProductionCondition)} in {workerSlot.Building.Id} and try to take {finalAmount} in different resources.");
            // A zero amount leaves before any resource is touched; GetResourceFinalAmount returns
            // 0 when no resource is configured.
            if (finalAmount == 0) return;

            // Only a ResourceGroup has members to draw units from; for any other resource type the
            // method returns without spending.
            if (TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceCost.BaseResource.Resource.Id) is not ResourceGroup resourceGroup) return;

            // Shuffling and removing work on this copy, not on the group's own GroupedResources
            // array.
            List<Resource.Resource> availableResources = new List<Resource.Resource>(resourceGroup.GroupedResources);
            List<ResourceAmount> takenResources = new List<ResourceAmount>();

            // The order is randomized once; after that the loop walks the list in sequence.
            availableResources.Shuffle();
            int currentIndex = 0;
            for (int i = 0; i < finalAmount; i++)
            {
                // Emptied members are pruned before each unit, including one emptied by the
                // previous iteration's spend.
                availableResources.RemoveAll(resource => TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resource.Id).CurrentValue == 0);
                
                // If every member runs dry, the loop stops early and fewer units than finalAmount
                // are taken.
                if (availableResources.Count == 0) break;

                // Wrapping the index spreads units round-robin. Example: finalAmount 5 with
                // members A, B, C all stocked takes A, B, C, A, B.
                if (currentIndex >= availableResources.Count) currentIndex = 0;
                
                TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} is applying the {nameof(RandomResourceProductionCondition)} in {workerSlot.Building.Id} and took a {availableResources[currentIndex].Id}.");
                TPSingleton<TownManager>.Instance.ResourcesOwner.UseResource(availableResources[currentIndex].Id, 1);

                // Repeated draws of the same resource are merged into one entry. Example: A taken
                // twice becomes a single ResourceAmount of -2.
                bool alreadyTaken = false;
                for (int j = 0; j < takenResources.Count; j++)
                {
                    if (takenResources[j].Resource.Id == availableResources[currentIndex].Id)
                    {
                        takenResources[j].ChangeAmount(-1);
                        alreadyTaken = true;
                    }
                }
                if (!alreadyTaken) takenResources.Add(new ResourceAmount(availableResources[currentIndex], -1));
                currentIndex++;
            }
            // Listeners are notified only when at least one unit was actually spent.
            if (takenResources.Count > 0)
            {
                BuildingProductionConditions.TriggerOnResourceUsed(workerSlot, takenResources.ToArray());
                // A second ToArray gives this event its own array, separate from the one passed to
                // TriggerOnResourceUsed.
                OnWorkerResourcesConsumed?.Invoke(workerSlot?.Villager, takenResources.ToArray());
            }
        }

        public override void Init()
        {
            base.Init();
            // Registered in RandomResourceProductionConditions, a separate list from the
            // NeedConditions used by single-resource costs.
            BuildingProductionConditions.BuildingProductionEffects.ResourceNeed.RandomResourceProductionConditions.Add(this);
        }

        public override bool IsConditionMet (WorkerSlot workerSlot)
        {
            // With no resource configured, the condition always counts as met.
            if (resourceCost.BaseResource.Resource == null) return true;

            // An illegal building without a villager in the slot never meets the condition.
            if (workerSlot?.Building is IllegalBuilding)
            {
                if (workerSlot?.Villager == null) return false;
            }

            int finalAmount = GetResourceFinalAmount(workerSlot);
            // Only the group resource's total CurrentValue is compared; the stock of individual
            // members is not checked here.
            return TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceCost.BaseResource.Resource.Id).CurrentValue >= finalAmount;
        }

        public override void RefreshCondition (WorkerSlot workerSlot)
        {
            // The value is int.MaxValue when the slot is staffed and the condition holds, and
            // int.MinValue otherwise; it is passed unchanged to ChangeProduction.
            int modificationValue = workerSlot?.Villager != null && IsConditionMet(workerSlot) ? int.MaxValue : int.MinValue;

            // Only illegal buildings report consumption here. Every member of the group gets the
            // same value under IllicitBuildingConsumption, keyed by this slot.
            if (workerSlot?.Building != null && workerSlot.Building is IllegalBuilding)
            {
                ResourceGroup group = resourceCost.BaseResource.Resource as ResourceGroup;
                for (int i = 0; i < group.GroupedResources.Length; i++)
                {
                    TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(group.GroupedResources[i].Id).ChangeProduction(workerSlot, ResourceProduction.ResourceProductionType.IllicitBuildingConsumption, modificationValue);
                }
            }
        }

        public ProductionEffectData[] GetProductionEffectData (WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
        {
            Stat.Stat skillStat = null;
            // Only the out stat is used here; GetSkill's summed value is discarded. With no slot,
            // no skill stat is looked up.
            if (workerSlot != null) resourceCost.GetSkill(workerSlot, out skillStat);
            // The amount is negated so that the effect data shows consumption; with no slot it is
            // 0.
            ProductionEffectData newData = new ResourceProductionEffectData(workerSlot != null ? -GetResourceFinalAmount(workerSlot) : 0, resourceCost.BaseResource.Resource)
            {
                BaseValue = resourceCost.GetBase(),
                Range = resourceCost.SkillBonusRangeWithModifier,
                Skill = skillStat,
                TooltipComputationLinesInterpreter = resourceCost.TooltipComputationLinesInterpreter
            };
            return new ProductionEffectData[] { newData };
        }

        private int GetResourceFinalAmount (WorkerSlot workerSlot)
        {
            // workerSlot is dereferenced here, so callers pass a non-null slot. The result is 0
            // when no resource is set, or when an illegal building has no villager.
            if (resourceCost.BaseResource.Resource == null || (workerSlot.Building is IllegalBuilding && workerSlot.Villager == null)) return 0;
            return resourceCost.GetFinalAmount(workerSlot);
        }
    }
}
