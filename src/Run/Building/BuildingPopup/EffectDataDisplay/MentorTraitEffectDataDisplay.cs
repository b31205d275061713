/*
 * Builds the tooltip texts for a mentor trait effect by overriding the trait display's tooltip
 * getters. Each getter first checks the type of the current ProductionEffectData and returns null
 * when it does not match. The effect and computation getters need MentorTraitProductionEffectData,
 * which carries a student count. The total value and title getters accept any
 * TraitProductionEffectData.
 */
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using TPLib.Localization;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    public class MentorTraitEffectDataDisplay : CompleteTraitEffectDataDisplay {
        public override EffectsTooltipData[] GetEffectsTooltipTexts() {
            if (ProductionEffectData is not MentorTraitProductionEffectData traitProductionEffectData) {
                return null;
            }

            EffectsTooltipData effectsTooltipData = new(Localizer.Format("WorkerSlot_EffectTrait_Tooltip_Title",
                Localizer.Get(traitProductionEffectData.Trait.NameLocaKey)));

            return new[] { effectsTooltipData };
        }

        public override ImportanceString[] GetComputationDetailsTooltipTexts() {
            if (ProductionEffectData is not MentorTraitProductionEffectData traitProductionEffectData) {
                return null;
            }

            StringBuilder builder = new();
            // Produces a line shaped like "label (3) : +12.5%". The "#0.##%" format multiplies by
            // 100 and keeps at most two decimals, so a Value of 0.125 prints as "12.5%".
            builder.AppendLocalised("MentorSlot_Tooltip_NbStudent").AppendSpace().OpenParenthesis();
            // The first placeholder is the sign: empty for the student count and "+" for the
            // percentage.
            builder.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty,
                traitProductionEffectData.StudentNb);
            builder.CloseParenthesis().AppendSpace().Append(":").AppendSpace();
            builder.AppendFormat("<style=\"Number\">{0}{1}</style>", "+",
                traitProductionEffectData.Value.ToString("#0.##%"));

            return new[] { builder.ToImportanceString() };
        }

        public override string GetTotalValueTooltipText() {
            if (ProductionEffectData is not TraitProductionEffectData traitProductionEffectData) {
                return null;
            }

            // No sign is added here. The percent format scales by 100, so 0.1 shows as "10%".
            return string.Format("<style=\"Number\">{0}{1}</style>",
                string.Empty, traitProductionEffectData.Value.ToString("#0#.##%"));
        }

        public override string GetTitleTooltipText() {
            if (ProductionEffectData is not TraitProductionEffectData traitProductionEffectData) {
                return null;
            }

            // Uses the mentor title key, even though any trait effect data passes the type check
            // above.
            return Localizer.Format("MentorSlot_Tooltip_Title",
                Localizer.Get(traitProductionEffectData.Trait.NameLocaKey));
        }
    }
}
