/*
 * Shows a StatEffectData in the building popup as a stat icon and a percentage, and serves as the
 * tooltip client for its title, total value and computation lines. Start registers the tooltip
 * client, and each tooltip method checks the data type before building text. The computation
 * method is virtual so the student variant can append lines to it.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Misc;
using Kingdom.Run.Villager.Trait;
using System;
using System.Collections.Generic;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay
{
	public class StatEffectDataDisplay : EffectDataDisplay, ITooltipTitleClient, ITooltipValueClient, ITooltipComputationClient
	{
        private void Start()
        {
            TooltipDisplayer?.SetTooltipClient(this, true);
        }

        public override void Refresh()
        {
            base.Refresh();
            if (!(ProductionEffectData is StatEffectData productionEffectData))
            {
                return;
            }
            ChangeIcon(productionEffectData.Stat.Id);
            // "#0.##" keeps at most two decimals: 12.5 shows "12.5%", 3 shows "3%".
            ChangeValue(productionEffectData.StatValue.ToString("#0.##") + "%");
        }
        public bool CanDisplayTooltip()
        {
            return true;
        }
        public virtual ImportanceString[]? GetComputationDetailsTooltipTexts()
        {
            List<ImportanceString> computations = new List<ImportanceString>();
            if (!(ProductionEffectData is StatEffectData productionEffectData))
            {
                return null;
            }
            TooltipComputationLineInterpreter[] tooltipComputationLines = productionEffectData?.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters;
            if (tooltipComputationLines == null)
            {
                return null;
            }
            // Unlike the service and trait displays, building conditions are not consulted; lines
            // are always interpreted as active.
            bool conditionActive = true;
            for (int i = 0; i < tooltipComputationLines.Length; ++i)
            {
                // The null last argument means no service id applies to a stat effect.
                ImportanceString ?computationLine = tooltipComputationLines[i].Interpret(WorkerSlot, productionEffectData.Range, productionEffectData.BaseValue, conditionActive, productionEffectData.Skill, null);
                if (computationLine != null)
                {
                    computations.Add(computationLine);
                }
            }
            return computations.ToArray();
        }

        public string? GetTotalValueTooltipText()
        {
            if (!(ProductionEffectData is StatEffectData productionEffectData))
            {
                return null;
            }
            // Value is stored in percent units, and the "%" format multiplies by 100, so it is
            // divided first: 12.5 becomes 0.125 and prints "+12.5%". The prefix is "+" regardless
            // of sign.
            float value = productionEffectData.Value / 100f;
            return string.Format("<style=\"Number\">{0}{1}</style>", "+", value.ToString("##0.##%")) +
                " " + string.Format("<size=80%><sprite name=\"{0}\"></size>", productionEffectData.Stat.Id);
        }

        public string? GetTitleTooltipText()
        {
            if (!(ProductionEffectData is StatEffectData productionEffectData))
            {
                return null;
            }
            // The title always uses the mentoring increase-skill key followed by the stat's
            // colored name.
            return Localizer.Get("StudentSlot_MentoringTooltip_IncreaseSkill_Title")
                + " " + productionEffectData.Stat.ColoredLocalizedName;
        }

        /// <summary>
        /// Empty default delegate; nothing in this class raises it.
        /// </summary>
        public event Action OnRefreshTooltip = delegate { };
    }
}
