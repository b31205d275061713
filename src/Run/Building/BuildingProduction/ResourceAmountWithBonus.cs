/*
 * Serializable, inspector-set description of a produced resource amount: a base ResourceAmount, a
 * skill bonus range, a formula and a tooltip interpreter. GetFinalAmount fills the formula's
 * parameters through FormulaManager, drawing on the slot, its building, the base amount, upgrades
 * and villager stats, then rounds the evaluated result. GetSkill and GetBuildingUpgrade instead
 * add up only the parts whose parameter names appear in the formula, which gives separate figures
 * for effect data. Init initializes the formula, and every other formula-based method reads its
 * Expression.
 */
using Kingdom.Application.Formula;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;

using System;

using TPLib.Localization;

using UnityEngine;



namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class ResourceAmountWithBonus
    {
        [SerializeField]
        private ResourceAmount baseResourceProduced;

        /// <summary>
        /// The default range is 1 to 4. It is passed unchanged to both GetSkillBonus and
        /// FindBuildingSkillBonus.
        /// </summary>
        [SerializeField]
        private Vector2 skillBonusRange = new Vector2(1f, 4f);

        [SerializeField]
        private Formula amountProducedFormula;

        [SerializeField]
        private TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter;

        public bool IsProduction { get; set; } = true;

        public ResourceAmount BaseResource
        {
            get { return baseResourceProduced; }
        }

        public TooltipComputationLinesInterpreter TooltipComputationLinesInterpreter
        {
            get { return tooltipComputationLinesInterpreter; }
        }

        public Vector2 SkillBonusRange
        {
            get { return skillBonusRange; }
        }

        public virtual int GetBase ()
        {
            return BaseResource.Amount;
        }

        public virtual float GetSkill (WorkerSlot workerSlot, out Stat.Stat skillStat)
        {
            float value = 0f;
            skillStat = null;

            // Each recognized parameter name adds its contribution, so the sum covers only the
            // pieces the formula actually uses.
            foreach (string parameter in amountProducedFormula.Expression.Parameters.Keys)
            {
                // BaseTime is added even when the slot has no villager, and it dereferences
                // workerSlot without a null check.
                if (parameter == "BaseTime")
                {
                    value += workerSlot.Building.BuildingEffects.ProductionsEffects.BaseTime;
                }

                // The morale and skill contributions below need a villager in the slot.
                if (workerSlot?.Villager != null)
                {
                    if (parameter == "MoraleBonus")
                    {
                        value += workerSlot.Building.BuildingProfile.GetMoraleBonus(workerSlot.Villager);
                        // If the formula uses both morale and skill parameters, whichever is
                        // visited last decides skillStat.
                        skillStat = workerSlot.Villager != null ? workerSlot.Villager.StatsOwner.GetStatById(TownManager.MoraleStat.Id) : null;
                    }
                    else if (parameter == "Skill1Bonus" || parameter == "MainWorkersΣSkillBonus")
                    {
                        if (parameter == "Skill1Bonus")
                        {
                            // Skill1Bonus scores this slot's villager alone.
                            value += workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Villager, skillBonusRange);
                        }
                        else if (parameter == "MainWorkersΣSkillBonus")
                        {
                            // MainWorkersΣSkillBonus scores all of the building's workers together
                            // against the same range.
                            value += workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Building.GetWorkers(), skillBonusRange);
                        }

                        skillStat = workerSlot.Villager != null && workerSlot.Building.BuildingProfile.BuildingPrimarySkill != null ? workerSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id) : null;
                    }
                }
            }

            return value;
        }

        public virtual int GetFinalAmount (WorkerSlot workerSlot)
        {
            // These five calls feed the expression's parameters from the skill range, building
            // data, base amount, upgrades and the villager's stats before Value is read.
            FormulaManager.FindBuildingSkillBonus(amountProducedFormula.Expression, workerSlot, skillBonusRange);
            FormulaManager.FindBuildingDatas(amountProducedFormula.Expression, workerSlot);
            FormulaManager.FindBuildingBaseProduction(amountProducedFormula.Expression, BaseResource.Amount);
            FormulaManager.FindBuildingUpgradeDatas(amountProducedFormula.Expression, workerSlot);
            // With no villager, a null StatsOwner is passed.
            FormulaManager.FindStats(amountProducedFormula.Expression, workerSlot.Villager?.StatsOwner);

            // Mathf.RoundToInt sends .5 to the even neighbour. Example: 2.5 gives 2 and 3.5 gives
            // 4.
            return Mathf.RoundToInt((float)amountProducedFormula.Expression.Value);
        }

        public virtual string GetLocalisedDescription (string key)
        {
            // The localized key is formatted with the base amount and the resource id as
            // arguments.
            return Localizer.Format(key, baseResourceProduced.Amount, baseResourceProduced.Resource.Id);
        }

        public bool HasBuildingUpgradeInFormula ()
        {
            foreach (string parameter in amountProducedFormula.Expression.Parameters.Keys)
            {
                // Only these four names count. A formula that uses only UpgradeProd1 or
                // UpgradeProd2 returns false here, even though GetBuildingUpgrade sums both of
                // them.
                if (parameter == "UpgradeProd" || parameter == "UpgradeNeed" || parameter == "UpgradeHealthImpact" || parameter == "UpgradeMoralImpact")
                {
                    return true;
                }
            }
            return false;
        }

        public virtual float GetBuildingUpgrade (WorkerSlot workerSlot)
        {
            float result = 0f;

            foreach (string parameter in amountProducedFormula.Expression.Parameters.Keys)
            {
                // UpgradeProd1 and UpgradeProd both read the production upgrade at index 0, and
                // UpgradeProd2 reads index 1. Example: boosts of 10 and 20 with UpgradeProd1 and
                // UpgradeProd2 give 30.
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
                    // Need, health and morale upgrade percentages are added to the same total as
                    // production boosts.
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

        public virtual void Init ()
        {
            amountProducedFormula.Init();
        }
    }
}
