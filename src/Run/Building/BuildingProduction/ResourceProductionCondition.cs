/*
 * Implements a production condition that pays one fixed resource. Its cost comes from
 * ResourceCostWithBonus, which is initialized in Init before the condition registers in the
 * ResourceNeed NeedConditions list. IsConditionMet is IsPayable, and ApplyCondition spends the
 * whole computed amount in a single UseResource call, then reports it. RefreshCondition registers
 * the slot's expected consumption with the resource's production, and AddConditionEvent ties
 * changes in the resource to TriggerOnCanProduceChanged.
 */
using System;

using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;

using TPLib;

using UnityEngine;



namespace Kingdom.Run.Building.BuildingProduction
{
    public class ResourceProductionCondition : BuildingProductionCondition, IProductionEffectDataContainer
    {
        public static class Constants
        {
            public const string Id = "Resource";
        }

        [SerializeField]
        private ResourceCostWithBonus resourceCost;

        public override string LocalizedDesc { get { return resourceCost.GetLocalisedDescription(DescriptionKey); } }

        public override string Id { get { return Constants.Id; } }

        public ResourceCostWithBonus ResourceCost { get { return resourceCost; } }

        public event Action<Villager.Villager, ResourceAmount[]> OnWorkerResourcesConsumed = (_, _) => { };





        public override void AddConditionEvent ()
        {
            // Any change in this resource's stock re-evaluates whether the building can produce.
            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceCost.BaseResource.Resource.Id).OnResourceChanged += TriggerOnCanProduceChanged;
        }

        public override void ApplyCondition (WorkerSlot workerSlot)
        {
            TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} is trying to apply the {nameof(ResourceProductionCondition)} in {workerSlot.Building.Id}...");
            base.ApplyCondition(workerSlot);
            // Unlike the random-resource variant, this returns silently when the cost can't be
            // paid.
            if (!IsConditionMet(workerSlot))
            {
                return;
            }
            // This recomputes the same amount that IsPayable just checked against stock.
            int finalAmount = resourceCost.GetFinalAmount(workerSlot);
            TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} is applying the {nameof(ResourceProductionCondition)} " +
                $"in {workerSlot.Building.Id} and took {finalAmount} {resourceCost.BaseResource.Resource.Id}.");

            TPSingleton<TownManager>.Instance.ResourcesOwner.UseResource(resourceCost.BaseResource.Resource.Id, finalAmount);

            // Amounts reported here are positive, whereas the random-resource condition reports
            // negative ones.
            BuildingProductionConditions.TriggerOnResourceUsed(workerSlot, new ResourceAmount[] { new ResourceAmount(resourceCost.BaseResource.Resource, finalAmount) });
            // Each event receives its own newly built array.
            OnWorkerResourcesConsumed?.Invoke(workerSlot?.Villager, new ResourceAmount[] { new ResourceAmount(resourceCost.BaseResource.Resource, finalAmount) });
        }

        public override void Init ()
        {
            base.Init();
            // The cost is initialized before registration, so SkillBonusRangeWithModifier is ready
            // once the condition is listed.
            resourceCost.Init();
            BuildingProductionConditions.BuildingProductionEffects.ResourceNeed.NeedConditions.Add(this);
        }

        public override bool IsConditionMet (WorkerSlot workerSlot)
        {
            return resourceCost.IsPayable(workerSlot);
        }

        public override void RefreshCondition (WorkerSlot workerSlot)
        {
            // A staffed, payable slot passes its cost negated, so a cost of 3 becomes -3.
            // Otherwise int.MinValue is used, and negating it in unchecked arithmetic gives
            // int.MinValue again. The value goes through workerSlot.GetResourceProduction before
            // ChangeProduction.
            int modificationValue = workerSlot.Villager != null && IsConditionMet(workerSlot) ? resourceCost.GetFinalAmount(workerSlot) : int.MinValue;
            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceCost.BaseResource.Resource.Id).ChangeProduction(workerSlot, ResourceProduction.ResourceProductionType.BuildingConsumption, workerSlot.GetResourceProduction(-modificationValue));
        }

        public ProductionEffectData[] GetProductionEffectData (WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
        {
            // GetSkill returns 0 and a null stat when there is no slot or villager; only the out
            // stat is used.
            resourceCost.GetSkill(workerSlot, out Stat.Stat skillStat);
            ProductionEffectData newData = new ResourceProductionEffectData(workerSlot != null ? -resourceCost.GetFinalAmount(workerSlot) : 0, resourceCost.BaseResource.Resource)
            {
                BaseValue = resourceCost.GetBase(),
                Range = resourceCost.UseBonusRange ? resourceCost.SkillBonusRangeWithModifier : UnityEngine.Vector2.zero,
                Skill = skillStat,
                TooltipComputationLinesInterpreter = resourceCost.TooltipComputationLinesInterpreter
            };
            return new ProductionEffectData[] { newData };
        }
    }
}
