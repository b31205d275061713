/*
 * Serializable, inspector-set rule for a villager count: a base amount (default 10), a skill bonus
 * range (default 1 to 3), a formula and a tooltip interpreter. GetFinalAmount feeds the formula
 * with the skill bonus, building data, generic town parameters, the base as BaseVillager and the
 * villager's stats, then rounds the result. GetSkill adds up only the Skill1Bonus part for effect
 * data, and Init initializes the formula that both methods read.
 */
using System;

using Kingdom.Application.Formula;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Stat;

using UnityEngine;



namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class VillagerAmountWithBonus
    {
        [SerializeField]
        private int baseVillagerAmount = 10;

        [SerializeField]
        private Vector2 skillBonusRange = new Vector2(1f, 3f);

        [SerializeField]
        private Formula amountFormula;

        [SerializeField]
        private TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter;

        public int BaseVillager
        {
            get { return baseVillagerAmount; }
        }

        public Vector2 SkillBonusRange
        {
            get { return skillBonusRange; }
        }

        public TooltipComputationLinesInterpreter TooltipComputationLinesInterpreter
        {
            get { return tooltipComputationLinesInterpreter; }
        }

        public virtual float GetSkill (WorkerSlot workerSlot, out Stat.Stat skillStat)
        {
            float value = 0f;
            skillStat = null;

            foreach (string parameter in amountFormula.Expression.Parameters.Keys)
            {
                // workerSlot is dereferenced without a null check; an empty slot adds nothing.
                if (workerSlot.Villager != null)
                {
                    if (parameter == "Skill1Bonus")
                    {
                        value += workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Villager, skillBonusRange);
                        // skillStat stays null when the building has no primary skill.
                        skillStat = workerSlot.Villager != null && workerSlot.Building.BuildingProfile.BuildingPrimarySkill != null ? workerSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id) : null;
                    }
                }
            }

            return value;
        }

        public virtual int GetFinalAmount (WorkerSlot workerSlot)
        {
            FormulaManager.FindBuildingSkillBonus(amountFormula.Expression, workerSlot, skillBonusRange);
            FormulaManager.FindBuildingDatas(amountFormula.Expression, workerSlot);
            FormulaManager.FindGenericTownParameters(amountFormula.Expression);
            // The base count enters the formula under the parameter name BaseVillager.
            FormulaManager.FindGeneralData(amountFormula.Expression, "BaseVillager", baseVillagerAmount);
            FormulaManager.FindStats(amountFormula.Expression, workerSlot.Villager?.StatsOwner);

            // Rounds half to even. Example: 10.5 villagers gives 10.
            return Mathf.RoundToInt((float)amountFormula.Expression.Value);
        }

        public virtual void Init ()
        {
            amountFormula.Init();
        }
    }
}
