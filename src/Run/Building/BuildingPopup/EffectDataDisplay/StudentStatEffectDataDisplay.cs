/*
 * Extends the stat display for student slots: it adds an emphasis message when the effect yields
 * nothing or the mentor cap is negative, and appends a mentor skill cap line to the computation
 * details. Outside a StudentSlot or without StudentStatEffectData, it behaves like the base
 * display.
 */
using Kingdom.Application.Formula;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Misc;
using Kingdom.Run.Villager.Trait;
using System;
using System.Text;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay
{
	public class StudentStatEffectDataDisplay : StatEffectDataDisplay, ITooltipEmphasisClient
	{
        public string? GetEmphasisTooltipText()
        {
            if (WorkerSlot is not StudentSlot)
            {
                return null;
            }
            if (!(ProductionEffectData is StudentStatEffectData productionEffectData))
            {
                return null;
            }
            // The emphasis names the building's primary skill and is shown when Value is zero or
            // MentorCap is below zero.
            if (productionEffectData.Value == 0 || productionEffectData.MentorCap < 0)
            {
                return Localizer.Format("StudentSlot_Tooltip_Emphasis", WorkerSlot.Building.BuildingProfile.BuildingPrimarySkill.StylizedSmallLocalizedName);
            }
            return null;
        }

        /// <summary>
        /// No emphasis icon is supplied.
        /// </summary>
        public ScaledSprite? GetEmphasisTooltipIcon()
        {
            return null;
        }

        public override ImportanceString[]? GetComputationDetailsTooltipTexts()
        {
            ImportanceString[] computations = base.GetComputationDetailsTooltipTexts();
            if (WorkerSlot is not StudentSlot)
            {
                return computations;
            }
            if (!(ProductionEffectData is StudentStatEffectData productionEffectData))
            {
                return computations;
            }
            // A zero value removes the whole computation section rather than listing lines that
            // add nothing.
            if (productionEffectData.Value == 0)
            {
                return null;
            }
            // Any nonzero cap adds one line; MentorCap 40 becomes 0.4 and prints "40%".
            if (productionEffectData.MentorCap != 0)
            {
                // The array is grown by one, and the new last slot receives the cap line.
                Array.Resize(ref computations, computations.Length + 1);
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLocalised("StudentSlot_Tooltip_MentorSkillCap").AppendSpace().Append(":").AppendSpace();
                stringBuilder.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, (productionEffectData.MentorCap / 100f).ToString("##0.##%"));
                computations[computations.Length - 1] = stringBuilder.ToImportanceString();
            }
            return computations;
        }
    }
}
