/*
 * Displays a single resource effect: the resource icon, and either the produced value or a
 * "have/need" cost, optionally coloured by whether the town can pay. It registers as a tooltip
 * client in Start. The title and word use the resource name. The total and computation lines
 * require a villager in the slot. Those lines come from interpreters on the effect data, given the
 * slot, bonus range, base value, skill, condition state and the resource id for icons.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    public class ResourceEffectDataDisplay : EffectDataDisplay, ITooltipTitleClient, ITooltipValueClient, ITooltipComputationClient, ITooltipSingleWordClient, ITooltipDescriptionClient {
        [SerializeField] private string titleLocaKey = string.Empty;
        [SerializeField] private string descriptionLocaKey = string.Empty;
        [SerializeField] private bool changeTextColorIfPayable;
        [SerializeField] private Color payableTextColor;
        [SerializeField] private Color notPayableTextColor;
        [SerializeField] private bool displayAsCost;

        public virtual bool CanDisplayTooltip() {
            // Parsed as (villager and unlocked) or resource data. The first operand is true only
            // with a non-null WorkerSlot, so IsLocked is never read on a null slot.
            return CanGetTooltipContent() && !WorkerSlot.IsLocked || ProductionEffectData is ResourceProductionEffectData;
        }

        public override void Refresh() {
            base.Refresh();

            if (ProductionEffectData is not ResourceProductionEffectData resourceProductionEffectData) {
                return;
            }

            ChangeIcon(resourceProductionEffectData.Resource.Id);

            // The displayAsCost variable is used so we can display costs
            // with displayed values only
            string text = !displayAsCost
                ? resourceProductionEffectData.Value.ToString()
                : Mathf.Clamp(TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceProductionEffectData.Resource.Id).CurrentValue,
                      0, Mathf.Abs(resourceProductionEffectData.Value)) +
                  "/" +
                  Mathf.Abs(resourceProductionEffectData.Value);

            ChangeValue(text);

            if (changeTextColorIfPayable) {
                // Uses unclamped stock against the absolute requirement. Stock 7 against Value -20
                // gives the not-payable colour.
                bool isPayable = TPSingleton<TownManager>.Instance.ResourcesOwner
                    .GetResourceById(resourceProductionEffectData.Resource.Id)
                    .CurrentValue >= Mathf.Abs(resourceProductionEffectData.Value);

                AmountNeededText.color = isPayable ? payableTextColor : notPayableTextColor;
            }
        }

        private void Start() {
            TooltipDisplayer?.SetTooltipClient(this, true);
        }

        public StringCanDisplayTrait GetDescriptionTooltipText() {
            return Localizer.Get(descriptionLocaKey);
        }
        
        public string GetWord() {
            if (ProductionEffectData is ResourceProductionEffectData resourceProductionEffectData) {
                return Localizer.Get(resourceProductionEffectData.Resource.NameLocaKey);
            }

            // Non-resource data yields an empty word rather than null.
            return string.Empty;
        }

        /// <summary>
        /// Tooltip content needs a villager in the slot. CanDisplayTooltip and the computation and
        /// total getters all depend on this check.
        /// </summary>
        public virtual bool CanGetTooltipContent() {
            return WorkerSlot?.Villager != null;
        }

        public ImportanceString[] GetComputationDetailsTooltipTexts() {
            List<ImportanceString> importanceStrings = new();

            if(ProductionEffectData is not ResourceProductionEffectData resourceProductionEffectData || !CanGetTooltipContent()) {
                return null;
            }

            string resourceID = resourceProductionEffectData.Resource.Id;

            if(resourceProductionEffectData?.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters is not {} interpreters) {
                return null;
            }

            // Conditions count as met when the building has none. Otherwise TryApplyConditions for
            // this slot decides.
            bool canProduce = !WorkerSlot.Building.BuildingEffects.HasConditions ||
                              WorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.TryApplyConditions(WorkerSlot);

            for(int i = 0; i < interpreters.Length; i++) {
                ImportanceString importanceString = interpreters[i].Interpret(
                    workerSlot: WorkerSlot,
                    bonusRange: resourceProductionEffectData.Range,
                    baseAmount: resourceProductionEffectData.BaseValue,
                    conditionsHaveBeenMet: canProduce,
                    stat: resourceProductionEffectData.Skill,
                    iconId: resourceID);
                
                // Interpreters may return null for lines that do not apply, and such lines are
                // skipped.
                if (importanceString != null) {
                    importanceStrings.Add(importanceString);
                }
            }
            
            return importanceStrings.ToArray();
        }

        public string GetTotalValueTooltipText() {
            if (ProductionEffectData is not ResourceProductionEffectData resourceProductionEffectData || !CanGetTooltipContent()) {
                return null;
            }

            // Only positive values get a "+" prefix. Zero and negative values get an empty prefix.
            return TextUtils.FormatIconNumber(resourceProductionEffectData.Value, resourceProductionEffectData.Value > 0 ? "+" : string.Empty, resourceProductionEffectData.Resource.Id);
        }

        public string GetTitleTooltipText() {
            if (ProductionEffectData is not ResourceProductionEffectData resourceProductionEffectData) {
                return null;
            }

            return Localizer.Format(titleLocaKey, Localizer.Get(resourceProductionEffectData.Resource.NameLocaKey));
        }

        /// <summary>
        /// Starts with an empty handler, so invoking it never hits a null delegate.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };
    }
}
