/*
 * Shows a TraitProductionEffectData in the building popup as a trait icon and value, and acts as
 * its tooltip client for title, single word, description with trait links, effect lines,
 * computation lines and total value. Start registers the tooltip client, and each method checks
 * that ProductionEffectData is trait data before using it. The trait list, effect lines,
 * computation lines, total and title are virtual, so subclasses such as the student variant can
 * replace them.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Misc;
using Kingdom.Run.Villager.Trait;
using System;
using System.Collections.Generic;
using System.Text;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay
{
	public class TraitEffectDataDisplay : EffectDataDisplay, ITooltipTitleClient, ITooltipValueClient, ITooltipComputationClient, ITooltipEffectsClient, ITooltipTraitsClient, ITooltipSingleWordClient, ITooltipDescriptionClient
    {
        /// <summary>
        /// Format key that receives the localized trait name; the description key below works the
        /// same way.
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
            if (!(ProductionEffectData is TraitProductionEffectData productionEffectData))
            {
                return;
            }
            ChangeIcon(productionEffectData.Trait.Id);
            // The value uses default ToString formatting, without style tags.
            ChangeValue(productionEffectData.Value.ToString());
        }
        public virtual bool CanDisplayTooltip()
        {
            return true;
        }
        public StringCanDisplayTrait? GetDescriptionTooltipText()
        {
            if (!(ProductionEffectData is TraitProductionEffectData productionEffectData))
            {
                return null;
            }
            // A null list from an override is treated as empty, so the description is still built,
            // only without trait links.
            Trait[] trait = GetTraitsForTooltip() ?? Array.Empty<Trait>();
            RefTrait[] traits = new RefTrait[trait.Length];
            for (int i = 0; i < trait.Length; ++i)
            {
                // Every trait becomes a reference anchored at BottomCenter for the description
                // text.
                traits[i] = trait[i].ToRefTrait(TPLib.UI.Direction.BottomCenter);
            }
            return StringExtensions.ToCanDisplayTrait(Localizer.Format(descriptionLocaKey, Localizer.Get(productionEffectData.Trait.NameLocaKey)), traits, true);
        }
        public string GetWord()
        {
            if (!(ProductionEffectData is TraitProductionEffectData productionEffectData))
            {
                return string.Empty;
            }
            return Localizer.Get(productionEffectData.Trait.NameLocaKey);
        }
        public virtual Trait[]? GetTraitsForTooltip()
        {
            if (!(ProductionEffectData is TraitProductionEffectData productionEffectData))
            {
                return null;
            }
            // By default the tooltip lists just the effect's own trait.
            return new[] { productionEffectData.Trait };
        }
        public virtual EffectsTooltipData[]? GetEffectsTooltipTexts()
        {
            if (!(ProductionEffectData is TraitProductionEffectData productionEffectData))
            {
                return null;
            }
            StringBuilder localKeyBuilder = new StringBuilder();
            // The value is wrapped in the Number style with an empty prefix, then inserted into
            // the localized effect label.
            localKeyBuilder.AppendFormatLocalised("WorkerSlot_EffectTrait_EffectLabel", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, productionEffectData.Value));
            return new[]
            {
                new EffectsTooltipData(localKeyBuilder.ToString()){Traits = new[]{productionEffectData.Trait.ToRefTrait(TPLib.UI.Direction.BottomCenter)}, ShouldDisplayTrait = true}
            };
        }
        public virtual ImportanceString[]? GetComputationDetailsTooltipTexts()
        {
            List<ImportanceString> computations = new List<ImportanceString>();
            // Unlike the service and stat displays, computation lines also require a villager in
            // the slot.
            if (!(ProductionEffectData is TraitProductionEffectData productionEffectData)
                || WorkerSlot?.Villager == null)
            {
                return null;
            }
            TooltipComputationLineInterpreter[]? tooltipComputationLines = productionEffectData?.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters;
            if (tooltipComputationLines == null)
            {
                return null;
            }
            // This is the same condition rule as the service display: lines count as active when
            // the building has no conditions or they apply to this slot.
            bool conditionActive = !WorkerSlot.Building.BuildingEffects.HasConditions || WorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.TryApplyConditions(WorkerSlot, false);
            for (int i = 0; i < tooltipComputationLines.Length; ++i)
            {
                // Lines that interpret to null are skipped; no service id applies to a trait.
                ImportanceString? computationLine = tooltipComputationLines[i].Interpret(WorkerSlot, productionEffectData.Range, productionEffectData.BaseValue, conditionActive, productionEffectData.Skill, null);
                if (computationLine != null)
                {
                    computations.Add(computationLine);
                }
            }
            return computations.ToArray();
        }

        public virtual string? GetTotalValueTooltipText()
        {
            if (!(ProductionEffectData is TraitProductionEffectData productionEffectData))
            {
                return null;
            }
            // The icon number is formatted with an empty prefix and an empty outline.
            string realValue = Application.Generic.TextUtils.FormatIconNumber(productionEffectData.Value, string.Empty, string.Empty);
            return realValue;
        }

        public virtual string? GetTitleTooltipText()
        {
            if (!(ProductionEffectData is TraitProductionEffectData productionEffectData))
            {
                return null;
            }
            return Localizer.Format(titleLocaKey, Localizer.Get(productionEffectData.Trait.NameLocaKey));
        }


        /// <summary>
        /// Empty default delegate, so it can be invoked without a null check; nothing in this class
        /// raises it.
        /// </summary>
        public event Action OnRefreshTooltip = delegate { };
    }
}
