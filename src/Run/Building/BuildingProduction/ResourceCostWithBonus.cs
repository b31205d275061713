using System;

using UnityEngine;

using TPLib;
using TPLib.Localization;

using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Formula;
using Kingdom.Run.Stat;
using Kingdom.Run.Building.BuildingPopup.Tooltip;



namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class ResourceCostWithBonus
    {
        /// <summary>
        /// Serializable cost counterpart of ResourceAmountWithBonus. It reuses the same formula
        /// pipeline but marks its ResourceAmount as consumption, makes the skill bonus optional,
        /// and can scale the bonus range by run difficulty. Init sets all of this up and computes
        /// SkillBonusRangeWithModifier, which GetFinalAmount, GetSkill and the condition classes
        /// then read. IsPayable evaluates the same amount as GetFinalAmount and compares it with
        /// the town's current stock of the resource.
        /// </summary>
        [SerializeField]
        private ResourceAmount baseResourceProduced;

        [SerializeField]
        private Vector2 skillBonusRange = new Vector2(1f, 4f);

        /// <summary>
        /// When false, the skill bonus parameter is not fed in GetFinalAmount and Skill1Bonus is
        /// ignored in GetSkill.
        /// </summary>
        [SerializeField]
        private bool useBonusRange;

        [SerializeField]
        [Tooltip("Global modifier is located in Resource scriptable object")]
        private RunGlobalOrLocalDifficultyModifier bonusRangeDifficultyModifier;

        [SerializeField]
        private Formula amountProducedFormula;

        [SerializeField]
        private TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter;

        public ResourceAmount BaseResource
        {
            get { return baseResourceProduced; }
        }

        public TooltipComputationLinesInterpreter TooltipComputationLinesInterpreter
        {
            get { return tooltipComputationLinesInterpreter; }
        }

        public bool UseBonusRange
        {
            get { return useBonusRange; }
        }

        /// <summary>
        /// Holds skillBonusRange after Init, replaced by the difficulty-adjusted range when a
        /// modifier is set; before Init it is the zero vector.
        /// </summary>
        public Vector2 SkillBonusRangeWithModifier { get; protected set; }

        public bool HasBuildingUpgradeInFormula ()
        {
            foreach (string parameter in amountProducedFormula.Expression.Parameters.Keys)
            {
                // Only these four names count; UpgradeProd1 and UpgradeProd2 are not among them.
                if (parameter == "UpgradeProd" || parameter == "UpgradeNeed" || parameter == "UpgradeHealthImpact" || parameter == "UpgradeMoralImpact")
                {
                    return true;
                }
            }
            return false;
        }

        public virtual int GetBase ()
        {
            return BaseResource.Amount;
        }

        public virtual float GetBuildingUpgrade (WorkerSlot workerSlot)
        {
            float result = 0f;

            foreach (string parameter in amountProducedFormula.Expression.Parameters.Keys)
            {
                // UpgradeProd1 and UpgradeProd both read the production upgrade at index 0, and
                // UpgradeProd2 reads index 1; all matched percentages add into one total.
                if (parameter == "UpgradeProd1")
                {
                    result += workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).BoostProductionPercentage;
                }
                else if (parameter == "UpgradeProd2")
                {
                    result += workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).BoostProductionPercentage;

                }
                else if (parameter == "UpgradeProd")
                {
                    result += workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).BoostProductionPercentage;
                }
                else if (parameter == "UpgradeNeed")
                {
                    result += workerSlot.Building.BuildingUpgrades.Need.ReduceNeedPercentage;
                }
                else if (parameter == "UpgradeHealthImpact")
                {
                    result += workerSlot.Building.BuildingUpgrades.HealthImpact.HealthImpactPercentage;
                }
                else if (parameter == "UpgradeMoralImpact")
                {
                    result += workerSlot.Building.BuildingUpgrades.MoralImpact.MoralImpactPercentage;
                }
            }

            return result;
        }

        public virtual int GetFinalAmount (WorkerSlot workerSlot)
        {
            // Without the bonus range, the skill bonus parameter is not filled here. The
            // difficulty-adjusted range is used, not the raw skillBonusRange.
            if (useBonusRange)
            {
                FormulaManager.FindBuildingSkillBonus(amountProducedFormula.Expression, workerSlot, SkillBonusRangeWithModifier);
            }
            FormulaManager.FindBuildingDatas(amountProducedFormula.Expression, workerSlot);
            FormulaManager.FindBuildingBaseProduction(amountProducedFormula.Expression, BaseResource.Amount);
            FormulaManager.FindBuildingUpgradeDatas(amountProducedFormula.Expression, workerSlot);
            // With no villager, a null StatsOwner is passed.
            FormulaManager.FindStats(amountProducedFormula.Expression, workerSlot.Villager?.StatsOwner);

            // Rounds half to even. Example: a cost of 2.5 becomes 2.
            return Mathf.RoundToInt((float)amountProducedFormula.Expression.Value);
        }

        public virtual string GetLocalisedDescription (string key)
        {
            return Localizer.Format(key, baseResourceProduced.Amount, baseResourceProduced.Resource.Id);
        }

        public virtual float GetSkill (WorkerSlot workerSlot, out Stat.Stat skillStat)
        {
            float value = 0f;
            skillStat = null;
            // With no villager, the method returns 0 and a null stat before the loop, so BaseTime
            // is not counted either.
            if (workerSlot?.Villager == null)
            {
                return value;
            }

            foreach (string parameter in amountProducedFormula.Expression.Parameters.Keys)
            {
                if (parameter == "BaseTime")
                {
                    value += workerSlot.Building.BuildingEffects.ProductionsEffects.BaseTime;
                }

                if (workerSlot.Villager != null)
                {
                    if (parameter == "MoraleBonus")
                    {
                        value += workerSlot.Building.BuildingProfile.GetMoraleBonus(workerSlot.Villager);
                        skillStat = workerSlot.Villager != null ? workerSlot.Villager.StatsOwner.GetStatById(TownManager.MoraleStat.Id) : null;
                    }
                    else if (useBonusRange && parameter == "Skill1Bonus")
                    {
                        value += workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Villager, SkillBonusRangeWithModifier);
                        skillStat = workerSlot.Villager != null && workerSlot.Building.BuildingProfile.BuildingPrimarySkill != null ? workerSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id) : null;
                    }
                }
            }

            return value;
        }

        public virtual void Init ()
        {
            amountProducedFormula.Init();
            // Flags the serialized ResourceAmount as consumption each time Init runs.
            baseResourceProduced.IsConsumption = true;
            // The raw range is the default, kept when no difficulty modifier is assigned.
            SkillBonusRangeWithModifier = skillBonusRange;
            if (bonusRangeDifficultyModifier != null)
            {
                RunDifficultyModifierFormula formula = GetGlobalDifficultyModifierFormula();
                // Both bounds go through the same formula and are rounded to whole numbers; the
                // formula is null when no global modifier applies. Example: bounds modified to 1.4
                // and 4.6 become (1, 5).
                SkillBonusRangeWithModifier = new Vector2(Mathf.RoundToInt(bonusRangeDifficultyModifier.GetModifiedValue(skillBonusRange.x, formula)),
                    Mathf.RoundToInt(bonusRangeDifficultyModifier.GetModifiedValue(skillBonusRange.y, formula)));
            }
        }

        public bool IsPayable (WorkerSlot workerSlot)
        {
            // Equal stock counts as payable. Example: a cost of 3 against a stock of 3 returns
            // true.
            int finalAmount = GetFinalAmount(workerSlot);
            return TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(BaseResource.Resource.Id).CurrentValue >= finalAmount;
        }

        private RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula ()
        {
            RunDifficultyModifier difficultyModifier = null;
            if (baseResourceProduced != null)
            {
                // The resource's own consumption modifier supplies the global formula.
                difficultyModifier = baseResourceProduced.Resource.ConsumptionDifficultyModifier;
            }

            // The global formula is used only if this cost does not opt out, and the resource has
            // a consumption modifier with an active modifier; otherwise null is passed on.
            if (!bonusRangeDifficultyModifier.DontApplyGlobalDifficultyModifier && difficultyModifier != null && difficultyModifier.HasActiveModifier)
            {
                return difficultyModifier.GetDifficultyModifierFormula();
            }
            return null;
        }
    }
}
