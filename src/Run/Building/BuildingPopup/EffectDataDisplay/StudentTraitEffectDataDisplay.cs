/*
 * A mentoring variant of the complete trait display for student slots. It supplies no trait list
 * and one effect line showing the aspiration bonus for the building's primary skill. The total
 * value is printed as a percentage, and the title uses a fixed key.
 */
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Application.Formula;
using Kingdom.Run.Misc;
using Kingdom.Run.Villager.Trait;
using TPLib.Localization;
using Kingdom.Run.Villager;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay
{
	public class StudentTraitEffectDataDisplay : CompleteTraitEffectDataDisplay
	{
        public override bool CanDisplayTooltip()
        {
            return base.CanDisplayTooltip();
        }
        /// <summary>
        /// With null, the base description is built with no trait references, because the base
        /// treats null as an empty array.
        /// </summary>
        public override Trait[]? GetTraitsForTooltip()
        {
            return null;
        }
        public override EffectsTooltipData[]? GetEffectsTooltipTexts()
        {
            if (!(ProductionEffectData is StudentTraitProductionEffectData productionEffectData) || WorkerSlot is not StudentSlot worker)
            {
                return null;
            }
            // The bonus is computed for this student slot and the building's primary skill; "#.#"
            // prints 3.14 as "3.1".
            float aspirationBonus = FormulaManager.GetAspirationBonus(worker, worker.Building.BuildingProfile.BuildingPrimarySkill);
            EffectsTooltipData skills = new EffectsTooltipData(Localizer.Format("StudentSlot_MentoringTooltip_AspirationTraitEffectOnSkills", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, aspirationBonus.ToString("#.#"))));
            return new EffectsTooltipData[]
            {
                skills
            };
        }

        public override string? GetTotalValueTooltipText()
        {
            // A villager must be in the slot; otherwise no total is shown.
            if (!(ProductionEffectData is StudentTraitProductionEffectData productionEffectData)
                || WorkerSlot?.Villager == null)
            {
                return null;
            }
            // Here Value is a fraction: 0.125 prints "12.5%".
            return string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, productionEffectData.Value.ToString("#0.##%"));
        }

        public override string? GetTitleTooltipText()
        {
            return Localizer.Get("StudentSlot_MentoringTooltip_Title");
        }
    }
}
