/*
 * Displays a relation effect's value and acts as its tooltip client. Refresh writes the effect's
 * Value into the display. Title, description and a single word are always available. Computation
 * lines and the total need RelationProductionEffectData and a villager in the slot. The
 * computation lines come from interpreters attached to the effect data, each given the slot, bonus
 * range, base value, skill, and whether production conditions hold.
 */
using System;
using System.Collections.Generic;
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    public class
        RelationEffectDataDisplay : EffectDataDisplay, ITooltipTitleClient, ITooltipValueClient, ITooltipComputationClient, ITooltipSingleWordClient,
        ITooltipDescriptionClient {
        [SerializeField] private string titleLocaKey = string.Empty;
        [SerializeField] private string descriptionLocaKey = string.Empty;

        public override void Refresh() {
            base.Refresh();

            if (ProductionEffectData is not RelationProductionEffectData relationProductionEffectData) {
                return;
            }

            ChangeValue(relationProductionEffectData.Value.ToString());
        }

        private void Start() {
            TooltipDisplayer?.SetTooltipClient(this, true);
        }

        /// <summary>
        /// Always true, so the tooltip appears even without a villager. It then shows only the
        /// title, word and description parts.
        /// </summary>
        public bool CanDisplayTooltip() {
            return true;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText() {
            return Localizer.Get(descriptionLocaKey);
        }

        public string GetWord() {
            return Localizer.Get("BuildingPopupTitle_Tooltip_RelationEffectData");
        }

        public ImportanceString[] GetComputationDetailsTooltipTexts() {
            List<ImportanceString> importanceStrings = new();

            // Relation is only shown if we have a villager
            if (ProductionEffectData is not RelationProductionEffectData relationProductionEffectData || WorkerSlot?.Villager == null) {
                return null;
            }

            // Missing interpreters give null rather than an empty array.
            if (relationProductionEffectData?.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters is not {} interpreters) {
                return null;
            }

            // Conditions count as met when the building has none. Otherwise the result of
            // TryApplyConditions for this slot decides.
            bool canProduce = !WorkerSlot.Building.BuildingEffects.HasConditions ||
                              WorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.TryApplyConditions(WorkerSlot);

            for(int i = 0; i < interpreters.Length; i++) {
                ImportanceString importanceString = interpreters[i].Interpret(
                    workerSlot: WorkerSlot,
                    bonusRange: relationProductionEffectData.Range,
                    baseAmount: relationProductionEffectData.BaseValue,
                    conditionsHaveBeenMet: canProduce,
                    stat: relationProductionEffectData.Skill);

                // An interpreter may return null for a line that does not apply, and such lines
                // are dropped.
                if (importanceString != null) {
                    importanceStrings.Add(importanceString);
                }
            }

            return importanceStrings.ToArray();
        }

        public string GetTotalValueTooltipText() {
            if (ProductionEffectData is not RelationProductionEffectData relationProductionEffectData || WorkerSlot?.Villager == null) {
                return null;
            }

            // ShowAsBonus(true) formats the total value.
            return relationProductionEffectData.Value.ShowAsBonus(true);
        }

        public string GetTitleTooltipText() {
            return Localizer.Get(titleLocaKey);
        }

        public event Action OnRefreshTooltip = () => { };
    }
}
