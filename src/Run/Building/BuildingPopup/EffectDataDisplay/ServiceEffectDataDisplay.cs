/*
 * Shows a service production effect in the building popup and answers the tooltip system's
 * requests for its title, word, description, total value and computation lines. Start registers
 * the component as its own tooltip client. Each tooltip method first checks that
 * ProductionEffectData is a ServiceProductionEffectData and otherwise returns an empty string or
 * null. Computation lines are produced by the effect's line interpreters, fed with the worker
 * slot, the effect's range, base value, skill and service id, and whether the building's
 * conditions currently hold.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay
{
	public class ServiceEffectDataDisplay : EffectDataDisplay, ITooltipTitleClient, ITooltipValueClient, ITooltipComputationClient, ITooltipSingleWordClient, ITooltipDescriptionClient
	{
        /// <summary>
        /// Format key that takes the localized service name as its argument; the description key
        /// below is used the same way.
        /// </summary>
        [SerializeField]
        private string titleLocaKey = string.Empty;
        [SerializeField]
        private string descriptionLocaKey = string.Empty;

        private void Start()
        {
            TooltipDisplayer?.SetTooltipClient(this, true);
        }

        public override void Refresh()
        {
            base.Refresh();
            if (!(ProductionEffectData is ServiceProductionEffectData effectData))
            {
                return;
            }
            // The icon is looked up by service id; the base Refresh runs first.
            ChangeIcon(effectData.Service.Id);
        }
        public bool CanDisplayTooltip()
        {
            return true;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            if (!(ProductionEffectData is ServiceProductionEffectData productionEffectData))
            {
                return string.Empty;
            }
            return Localizer.Format(descriptionLocaKey, Localizer.Get(productionEffectData.Service.NameLocaKey));
        }

        public string GetWord()
        {
            if (!(ProductionEffectData is ServiceProductionEffectData productionEffectData))
            {
                return string.Empty;
            }
            return Localizer.Get(productionEffectData.Service.NameLocaKey);
        }

        public ImportanceString[]? GetComputationDetailsTooltipTexts()
        {
            // The list is allocated before the type check, so it is discarded when the data has
            // another type.
            List<ImportanceString> computations = new List<ImportanceString>();
            if (!(ProductionEffectData is ServiceProductionEffectData productionEffectData))
            {
                return null;
            }
            TooltipComputationLineInterpreter[]? tooltipComputationLines = productionEffectData?.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters;
            if (tooltipComputationLines == null)
            {
                return null;
            }
            // With no building conditions, lines are interpreted as active; otherwise the result
            // of TryApplyConditions for this worker slot decides.
            bool conditionActive = !WorkerSlot.Building.BuildingEffects.HasConditions || WorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.TryApplyConditions(WorkerSlot, false);
            for (int i = 0; i < tooltipComputationLines.Length; ++i)
            {
                // Interpreters may yield null, and those lines are left out of the returned array.
                ImportanceString? computationLine = tooltipComputationLines[i].Interpret(WorkerSlot, productionEffectData.Range, productionEffectData.BaseValue, conditionActive, productionEffectData.Skill, productionEffectData.Service.Id);
                if (computationLine != null)
                {
                    computations.Add(computationLine);
                }
            }
            return computations.ToArray();
        }

        public string? GetTotalValueTooltipText()
        {
            if (!(ProductionEffectData is ServiceProductionEffectData productionEffectData))
            {
                return null;
            }
            // The sign is flipped for display: Value 4 gives "-4" with outline "<service id>
            // Negative", and Value -2 gives "+2" with outline "<service id> Positive".
            float absoluteValue = Mathf.Abs(productionEffectData.Value);
            string outline = productionEffectData.Service.Id + " " + (productionEffectData.Value > 0 ? "Negative" : "Positive");
            string realValue = TextUtils.FormatSmallIconNumber(absoluteValue, productionEffectData.Value > 0 ? "-" : "+", outline);
            return realValue;
        }

        public string? GetTitleTooltipText()
        {
            if (!(ProductionEffectData is ServiceProductionEffectData productionEffectData))
            {
                return null;
            }
            return Localizer.Format(titleLocaKey, Localizer.Get(productionEffectData.Service.NameLocaKey));
        }


        /// <summary>
        /// Initialized with an empty delegate, so it can be invoked without a null check; nothing
        /// in this class raises it.
        /// </summary>
        public event System.Action OnRefreshTooltip = delegate { };
    }
}
