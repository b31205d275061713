/*
 * Groups a building production's conditions, its effects and the formula for its production time.
 * Init has to run first: it creates the helper holders, wires back-references, initializes the
 * conditions, effects and formula, and collects the resource ids. Triggering checks the conditions
 * once and passes the same met flag to every effect. Refreshing only checks the conditions,
 * without applying them. Serialization stores one entry per effect, by position in the effects
 * array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Expression;
using Framework.Save;
using FMODUnity;
using Kingdom.Application.Formula;
using Kingdom.Run.Building.Building_Production;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class BuildingProductionEffects : ISerializable
    {
        /// <summary>
        /// A null group, or one with no conditions, counts as having no conditions, so checks pass.
        /// </summary>
        [SerializeField, SerializeReference] BuildingProductionConditions productionsConditions;
        /// <summary>
        /// Defaults to an empty array so the loops over effects run zero times when nothing is set.
        /// </summary>
        [SerializeField, SerializeReference] BuildingProductionEffect[] productionsEffects = Array.Empty<BuildingProductionEffect>();
        /// <summary>
        /// Base time shown in the description line; limited to 1..7000 in the inspector.
        /// </summary>
        [SerializeField, Tooltip("This is the basic time (no bonuses included) needed to trigger the illegal effects in days."), Range(1, 7_000)] int timeBase = 30;
        /// <summary>
        /// Evaluated by GetFinalTimeToProduce after its parameters are filled for the given slot;
        /// Init must initialize it first.
        /// </summary>
        [SerializeField]
        Formula timeToProduceFormula;
        [SerializeField]
        TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter;


        public int BaseTime { get { return timeBase; } }

        public BuildingEffects BuildingEffects { get; set; }

        /// <summary>
        /// Init replaces this and the other holders below with new empty instances.
        /// </summary>
        public BuildingResourceNeed ResourceNeed { get; private set; }
        public BuildingResourceProduction ResourceProduction { get; private set; }
        public BuildingServiceModification ServiceModification { get; private set; }
        public BuildingTraitAddition TraitAddition { get; private set; }
        public BuildingIllicitTraitAddition IllicitTraitAddition { get; private set; }
        public BuildingAddRelation AddRelation { get; private set; }

        public BuildingProductionEffect[] Effects => productionsEffects;
        public bool HasConditions => productionsConditions != null && productionsConditions.HasConditions;
        public bool HasProdEffects => productionsEffects != null && productionsEffects.Length > 0;
        public BuildingProductionConditions ProductionConditions => productionsConditions;
        public Formula TimeToProduceFormula => timeToProduceFormula;
        public TooltipComputationLinesInterpreter TooltipComputationLinesInterpreter => tooltipComputationLinesInterpreter;



        /// <summary>
        /// True when there are no conditions; otherwise the conditions are checked and, if all
        /// pass, applied.
        /// </summary>
        public bool TryApplyConditions(WorkerSlot workerSlot)
        {
            return !HasConditions || productionsConditions.TryApplyConditions(workerSlot);
        }



        public bool CanTriggerProductionEffects()
        {
            return true;
        }

        public void EnableProductionEffects()
        {
            for (int i = 0; i < productionsEffects.Length; i++)
                productionsEffects[i].EnableEffect();
        }

        /// <summary>
        /// Conditions text first, then the base-time line and each effect on its own line. E.g.
        /// conditions "C" and effects "E1", "E2" give "C\n&lt;base&gt;\nE1\nE2". With no effects,
        /// the base-time line is left out.
        /// </summary>
        public string GetDescriptionLoca()
        {
            // "?? \"\"" keeps the string non-null if the conditions return null.
            string description = !HasConditions ? string.Empty : productionsConditions.GetDescriptionLoca() ?? "";

            if (HasProdEffects)
            {
                // The newline is added only when conditions text comes before this line.
                description += (HasConditions ? "\n" : string.Empty) + Localizer.Format("Building_Effect_Description_BaseTime", timeBase);

                for (int i = 0; i < productionsEffects.Length; i++)
                {
                    // Adds a separator unless this is the very first text.
                    if (description != string.Empty || i > 0)
                        description += "\n";

                    description += productionsEffects[i].DescriptionLoca;
                }
            }

            return description;
        }

        /// <summary>
        /// Fills the formula's parameters from building data. When a villager is present, it also
        /// fills them from the villager's stats and trait bonuses. It clamps two pairs of opposing
        /// bonuses and returns the value truncated to an int.
        /// </summary>
        public int GetFinalTimeToProduce(WorkerSlot workerSlot)
        {
            FormulaManager.FindBuildingDatas(this.timeToProduceFormula.Expression, workerSlot);

            if (workerSlot.Villager != null)
            {
                FormulaManager.FindStats(this.timeToProduceFormula.Expression, workerSlot.Villager.StatsOwner);
                FormulaManager.FindBuildingTraitBonus(this.timeToProduceFormula.Expression, workerSlot);
            }

            // When both trait bonus parameters exist and their sum is negative, both are set to 0.
            // E.g. -0.3 and 0.1 sum to -0.2, so both become 0, and a net malus never reaches the
            // formula.
            if (this.timeToProduceFormula.Expression.Parameters.ContainsKey("TraitProdBonus") && this.timeToProduceFormula.Expression.Parameters.ContainsKey("RelationTraitProdBonus") && (((Number)this.timeToProduceFormula.Expression.Parameters["TraitProdBonus"]).Value + ((Number)this.timeToProduceFormula.Expression.Parameters["RelationTraitProdBonus"]).Value < 0.0))
            {
                ((Number)this.timeToProduceFormula.Expression.Parameters["TraitProdBonus"]).Value = 0.0;
                ((Number)this.timeToProduceFormula.Expression.Parameters["RelationTraitProdBonus"]).Value = 0.0;
            }

            // The same clamp for the summed bonuses of the main workers.
            if (this.timeToProduceFormula.Expression.Parameters.ContainsKey("MainWorkersΣTraitBonus") && this.timeToProduceFormula.Expression.Parameters.ContainsKey("MainWorkersΣRelationTraitBonus") && (((Number)this.timeToProduceFormula.Expression.Parameters["MainWorkersΣTraitBonus"]).Value + ((Number)this.timeToProduceFormula.Expression.Parameters["MainWorkersΣRelationTraitBonus"]).Value < 0.0))
            {
                ((Number)this.timeToProduceFormula.Expression.Parameters["MainWorkersΣTraitBonus"]).Value = 0.0;
                ((Number)this.timeToProduceFormula.Expression.Parameters["MainWorkersΣRelationTraitBonus"]).Value = 0.0;
            }

            // Truncates toward zero, e.g. 12.9 gives 12 and -1.5 gives -1. A NaN or out-of-range
            // value throws OverflowException.
            return (int)decimal.Truncate(Convert.ToDecimal((float)this.timeToProduceFormula.Expression.Value));
        }

        /// <summary>
        /// The order matters: the holders must exist before the conditions initialize, and the
        /// resource ids are collected after the conditions initialize.
        /// </summary>
        public void Init()
        {
            this.ResourceNeed = new BuildingResourceNeed();
            this.ResourceProduction = new BuildingResourceProduction();
            this.ServiceModification = new BuildingServiceModification();
            this.TraitAddition = new BuildingTraitAddition();
            this.IllicitTraitAddition = new BuildingIllicitTraitAddition();
            this.AddRelation = new BuildingAddRelation();

            if (this.HasConditions)
            {
                this.productionsConditions.BuildingProductionEffects = this;
                this.productionsConditions.Init();
            }

            // Runs after the conditions' Init, so it sees whatever the need lists hold at that
            // point.
            this.ResourceNeed.RefreshResourcesIds();

            for (int i = 0; i < this.productionsEffects.Length; i++)
            {
                // Null effect entries are skipped here.
                if (this.productionsEffects[i] != null)
                {
                    this.productionsEffects[i].BuildingProductionEffects = this;
                    this.productionsEffects[i].Init();
                }
            }
            this.timeToProduceFormula.Init();
        }


        public void RemoveProductionEffects(WorkerSlot oldWorkerSlot)
        {
            for (int i = 0; i < this.productionsEffects.Length; i++)
                this.productionsEffects[i].RemoveEffect(oldWorkerSlot);
        }

        /// <summary>
        /// With skipConditions, effects are told the conditions are met, and nothing is checked or
        /// applied. Otherwise the conditions are checked and applied once. Every effect is then
        /// called with the same flag, even when it is false.
        /// </summary>
        public void TriggerProductionEffects(WorkerSlot workerSlot, bool skipConditions = false)
        {
            bool conditionsHaveBeenMet = skipConditions || TryApplyConditions(workerSlot);

            for (int i = 0; i < productionsEffects.Length; i++)
                productionsEffects[i].TriggerEffect(workerSlot, conditionsHaveBeenMet);
        }

        /// <summary>
        /// Only the service effect is triggered. With applyConditions false, the conditions are
        /// checked but not applied.
        /// </summary>
        public void TriggerServiceEffects(WorkerSlot workerSlot, bool applyConditions = true)
        {
            bool conditionsHaveBeenMet = !HasConditions || productionsConditions.TryApplyConditions(workerSlot, applyConditions);

            ServiceModification.ServiceEffect.TriggerEffect(workerSlot, conditionsHaveBeenMet);
        }

        /// <summary>
        /// Uses CanProduce, so a refresh never applies or consumes conditions.
        /// </summary>
        public void RefreshProductionEffects(WorkerSlot workerSlot)
        {
            bool conditionsHaveBeenMet = !HasConditions || productionsConditions.CanProduce(workerSlot);

            for (int i = 0; i < productionsEffects.Length; i++)
                productionsEffects[i].RefreshEffect(workerSlot, conditionsHaveBeenMet);
        }



        /// <summary>
        /// Matches saved entries to effects by index. A shorter saved array leaves the extra
        /// effects untouched, and extra saved entries are ignored. Null data or data of another
        /// type does nothing.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            BuildingProdEffectsSerialized dataProdEffSlotSerialized = serializedData as BuildingProdEffectsSerialized;

            if (dataProdEffSlotSerialized?.ProdEffectsSerialized != null && productionsEffects != null)
                for (int i = 0; i < productionsEffects.Length; i++)
                {
                    if (i >= dataProdEffSlotSerialized.ProdEffectsSerialized.Length)
                        break;

                    productionsEffects[i].Deserialize(dataProdEffSlotSerialized.ProdEffectsSerialized[i]);
                }
        }

        public ISerializedData Serialize()
        {
            // One slot per effect, in the same order that Deserialize reads.
            BuildingProductionEffect.BuildingProdEffectSerialized[] serializedArray = productionsEffects != null ? new BuildingProductionEffect.BuildingProdEffectSerialized[productionsEffects.Length] : null;

            if (productionsEffects != null)
                for (int i = 0; i < productionsEffects.Length; i++)
                    serializedArray[i] = productionsEffects[i].Serialize() as BuildingProductionEffect.BuildingProdEffectSerialized;

            return new BuildingProdEffectsSerialized
            {
                ProdEffectsSerialized = serializedArray,
            };
        }
        public class BuildingResourceProduction
        {
            public ProduceResourceWithStatBonusEffect ProduceEffect { get; set; }
        }

        public class BuildingResourceNeed
        {
            public List<string> ResourcesIds { get; protected set; } = new();
            public List<ResourceProductionCondition> NeedConditions { get; set; } = new();
            public List<RandomResourceProductionCondition> RandomResourceProductionConditions { get; set; } = new();
            public List<MultipleResourceProductionCondition> MultipleNeedConditions { get; set; } = new();

            /// <summary>
            /// Collects the resource ids from all three need lists into ResourcesIds. It skips
            /// costs without a BaseResource and skips ids already present. Ids are only added, so
            /// repeated calls accumulate.
            /// </summary>
            public void RefreshResourcesIds()
            {
                if (this.NeedConditions.Count > 0)
                    for (var i = 0; i < this.NeedConditions.Count; i++)
                        if (this.NeedConditions[i].ResourceCost.BaseResource != null &&
                            !this.ResourcesIds.Contains(this.NeedConditions[i].ResourceCost.BaseResource.Resource.Id))
                            this.ResourcesIds.Add(this.NeedConditions[i].ResourceCost.BaseResource.Resource.Id);
                if (this.RandomResourceProductionConditions.Count > 0)
                    for (var i = 0; i <  this.RandomResourceProductionConditions.Count; i++)
                        if ( this.RandomResourceProductionConditions[i].ResourceCost.BaseResource != null &&
                             !this.ResourcesIds.Contains(RandomResourceProductionConditions[i].ResourceCost.BaseResource.Resource.Id))
                            this.ResourcesIds.Add(this.RandomResourceProductionConditions[i].ResourceCost.BaseResource.Resource.Id);
                if (this.MultipleNeedConditions.Count > 0)
                    for (var i = 0; i <  this.MultipleNeedConditions.Count; i++)
                        foreach (var resourceCost in MultipleNeedConditions[i].ResourceCosts)
                            if (resourceCost.BaseResource != null && !this.ResourcesIds.Contains(resourceCost.BaseResource.Resource.Id))
                                this.ResourcesIds.Add(resourceCost.BaseResource.Resource.Id);
            }
        }

        public class BuildingServiceModification
        {
            public ICanAffectService ServiceEffect { get; set; }
        }

        public class BuildingTraitAddition
        {
            public AddTraitWithStatBonusEffect TraitEffect { get; set; }
        }

        public class BuildingIllicitTraitAddition
        {
            public RandomAddTraitBuildingEffect TraitEffect { get; set; }
        }

        public class BuildingAddRelation
        {
            public NobleAddRelationsEffect RelationsEffect { get; set; }
        }

        /// <summary>
        /// Save data: one entry per effect, by index.
        /// </summary>
        public class BuildingProdEffectsSerialized : ISerializedData
        {
            public BuildingProductionEffect.BuildingProdEffectSerialized[] ProdEffectsSerialized { get; set; }
        }
    }
}
