/*
 * Adds resources to the town stock, with each amount raised by a worker's stat bonus through
 * ResourceAmountWithBonus. Only the first entry of resourcesProduce is active until the building's
 * unlock-production state is set; after that every entry is used. The description, enabling,
 * refresh, trigger and effect-data methods all apply that same cut. Init registers this effect as
 * the building's produce effect. EnableEffect registers base production and, while still locked,
 * waits on the unlock event to register the remaining entries. TriggerEffect adds the final
 * amounts and raises an instance event and a static event shared by all instances.
 */
using System;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Resource;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Framework.Save;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class ProduceResourceWithStatBonusEffect : BuildingProductionEffect, ISerializable, IProductionEffectDataContainer
    {
        #region CONSTANTS
        public static class Constants
        {
            public const string Id = "ProduceResourceWithStatBonus";
        }
        #endregion

        #region SERIALIZED FIELDS
        [SerializeField]
        private ResourceAmountWithBonus[] resourcesProduce;
        #endregion

        /// <summary>
        /// Static, so it fires for production from every instance of this effect, and it passes the
        /// slot rather than the villager.
        /// </summary>
        public static event Action<WorkerSlot, ResourceAmount[]> OnResourcesProduced = (_, _) => {  };
        public event Action<Villager.Villager, ResourceAmount[]> OnWorkerResourcesProduced = (_, _) => {  };

        #region PROPERTIES
        public ResourceAmountWithBonus[] ResourcesProduce => resourcesProduce;

        public override string DescriptionLoca
        {
            get
            {
                var descriptionLoca = string.Empty;

                for (var i = 0; i < resourcesProduce.Length; i++)
                {
                    // Stops after the first entry while production is locked; entries are joined
                    // with newlines. Example: two entries give one line when locked and two lines
                    // when unlocked.
                    if(i == 1 && !BuildingProductionEffects.BuildingEffects.Building.BuildingUpgrades.UnlockProduction.UnlockProductionState)
                        break;
                    descriptionLoca += (i > 0 ? "\n" : string.Empty) + resourcesProduce[i].GetLocalisedDescription(DescriptionKey);
                }
                
                return descriptionLoca;
            }
        }
        public override string Id => Constants.Id;
        #endregion

        #region METHODS
        public override bool CanTriggerEffect()
        {
            // Returns true as soon as one produced resource is below its current max stock. It
            // returns false when all are full or the array is empty.
            Resource.Resource currentResource = null;
            
            foreach (ResourceAmountWithBonus resource in resourcesProduce)
            {
                currentResource = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resource.BaseResource.Resource.Id);
                if (currentResource.CurrentValue < currentResource.CurrentMaxStock)
                    return true;
            }

            return false;
        }
        public override void EnableEffect()
        {
            for (var i = 0; i < resourcesProduce.Length; i++)
            {
                // Reaching the second entry while locked subscribes to the unlock event and
                // returns. Entries from index 1 on are then registered by
                // UnlockProductionOnOnUnlockProductionChanged, which starts at 1 because the first
                // entry was already registered here.
                if (i == 1 && !BuildingProductionEffects.BuildingEffects.Building.BuildingUpgrades.UnlockProduction.UnlockProductionState)
                {
                    BuildingProductionEffects.BuildingEffects.Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged += UnlockProductionOnOnUnlockProductionChanged;
                    return;
                }
                // Base production grows by the configured base amount, not the bonus-adjusted one.
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourcesProduce[i].BaseResource.Resource.Id).ResourceProduction.IncreaseBaseProd(resourcesProduce[i].BaseResource.Amount);
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourcesProduce[i].BaseResource.Resource.Id).ChangeProduced(true);
            }
        }
        public override ImportanceString[] GetTooltipComputationLocaLine(WorkerSlot workerSlot)
        {
            return null;
        }
        public override void Init()
        {
            for (int i = 0; i < resourcesProduce.Length; i++) 
                resourcesProduce[i].Init();
            // Makes this instance the one that ResourceProduction refers to as its produce effect.
            BuildingProductionEffects.ResourceProduction.ProduceEffect = this;
        }
        public override void RefreshEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // Uses one entry while locked and every entry once unlocked.
            int resourceToProduceNb = workerSlot.Building.BuildingUpgrades.UnlockProduction.UnlockProductionState ? resourcesProduce.Length : 1;
            for (var i = 0; i < resourceToProduceNb; i++) 
            { 
                Resource.Resource resource = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourcesProduce[i].BaseResource.Resource.Id);
                // With no villager or failed conditions, int.MinValue is passed in place of a
                // computed amount.
                int finalAmount = (workerSlot.Villager == null || !conditionsHaveBeenMet) ? int.MinValue : resourcesProduce[i].GetFinalAmount(workerSlot);
                resource.ChangeProduction(
                    workerSlot,
                    Resource.ResourceProduction.ResourceProductionType.BuildingProduction,
                    workerSlot.GetResourceProduction(finalAmount));
            }
        }
        public override void RemoveEffect(WorkerSlot oldWorkerSlot)
        {
        }
        public override void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            if (workerSlot.Villager == null || !conditionsHaveBeenMet)
                return;
            int resourceToProduceNb = workerSlot.Building.BuildingUpgrades.UnlockProduction.UnlockProductionState ? resourcesProduce.Length : 1;
            // Amounts are recorded in resourcesProduce order, so listeners can match them to the
            // entries.
            ResourceAmount[] producedResourceAmounts = new ResourceAmount[resourceToProduceNb];
            
            for (var i = 0; i < resourceToProduceNb; i++)
            {
                // Computed once, then used for the record, the log and the stock increase.
                int finalAmount = resourcesProduce[i].GetFinalAmount(workerSlot);
                producedResourceAmounts[i] = new ResourceAmount(resourcesProduce[i].BaseResource.Resource, finalAmount);
                TPSingleton<TownManager>.Instance.BuildingOwner.Log($"{workerSlot.Villager.Id} triggered ProduceResourceWithStatBonusEffect in {workerSlot.Building.Id} and produced {finalAmount} {producedResourceAmounts[i].Resource.Id}.");
                TPSingleton<TownManager>.Instance.ResourcesOwner.IncreaseResource(producedResourceAmounts[i].Resource.Id, finalAmount);
            }
            // The instance event gets the villager; the static event gets the slot.
            OnWorkerResourcesProduced.Invoke(workerSlot.Villager, producedResourceAmounts);
            OnResourcesProduced.Invoke(workerSlot, producedResourceAmounts);
        }

        private void UnlockProductionOnOnUnlockProductionChanged()
        {
            // Registers entries from index 1 on only when the state is now unlocked; a change to
            // locked does nothing here.
            if (BuildingProductionEffects.BuildingEffects.Building.BuildingUpgrades.UnlockProduction.UnlockProductionState)
            {
                for (int i = 1; i < resourcesProduce.Length; i++)
                {
                    TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourcesProduce[i].BaseResource.Resource.Id).ResourceProduction.IncreaseBaseProd(resourcesProduce[i].BaseResource.Amount);
                    TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourcesProduce[i].BaseResource.Resource.Id).ChangeProduced(true);
                }
            }
        }
        public ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
        {
            // Without a building, only the first entry is described. With a building, the unlock
            // state picks one entry or all of them.
            int arrayLength = building != null ? building.BuildingUpgrades.UnlockProduction.UnlockProductionState ? resourcesProduce.Length : 1 : 1;
            ProductionEffectData[] datas = new ProductionEffectData[arrayLength];
            for (var i = 0; i < arrayLength; i++)
            {
                ResourceAmountWithBonus resourceAmountWithBonus = resourcesProduce[i];
                resourceAmountWithBonus.GetSkill(workerSlot, out Stat.Stat skill);
                var resourceProductionEffectData =
                    new ResourceProductionEffectData(workerSlot != null ? resourceAmountWithBonus.GetFinalAmount(workerSlot) : 0, resourceAmountWithBonus.BaseResource.Resource)
                    {
                        BaseValue = resourceAmountWithBonus.GetBase(),
                        Range = resourceAmountWithBonus.SkillBonusRange,
                        Skill = skill,
                        TooltipComputationLinesInterpreter = resourceAmountWithBonus.TooltipComputationLinesInterpreter
                    };
                datas[i] = resourceProductionEffectData;
            }

            return datas;
        }
        
        #endregion

        #region Serialization
        public override void Deserialize(ISerializedData serializedData)
        {
        }
        public override ISerializedData Serialize()
        {
            return null;
        }
        #endregion
    }
}
