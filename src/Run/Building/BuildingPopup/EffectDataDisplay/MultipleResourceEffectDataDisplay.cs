/*
 * Displays an effect tied to a group of resources: the group's icon plus either the effect value
 * or a "have/need" total. When changeTextColorIfPayable is set, the text is also coloured by
 * whether the town can pay. In cost mode, each resource's current stock is clamped to its own
 * requirement before summing, so the total reflects real coverage. The component registers itself
 * as a tooltip client in Start. Its tooltip gives a title built from the group name, a
 * description, and one computation line per resource in the group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    public class MultipleResourceEffectDataDisplay : EffectDataDisplay, ITooltipTitleClient, ITooltipComputationClient, ITooltipDescriptionClient {
        /// <summary>
        /// Localization format key; the resource group's localized name is inserted as its
        /// argument.
        /// </summary>
        [SerializeField] private string titleLocaKey = string.Empty;
        [SerializeField] private string descriptionLocaKey = string.Empty;
        [SerializeField] private bool changeTextColorIfPayable;
        [SerializeField] private Color payableTextColor;
        [SerializeField] private Color notPayableTextColor;
        /// <summary>
        /// When true, Refresh shows "current/needed" stock totals instead of the effect's Value.
        /// </summary>
        [SerializeField] private bool displayAsCost;

        public override void Refresh() {
            base.Refresh();

            if (ProductionEffectData is not MultipleResourceProductionEffectData multipleResourceProductionEffectData) {
                return;
            }

            ChangeIcon(multipleResourceProductionEffectData.ResourceGroup.Id);
            string text = string.Empty;
            // Both totals stay 0 outside cost mode, so the payability check below then yields 0 >=
            // 0 and always picks the payable colour.
            int currentValue = 0;
            int neededValue = 0;

            if (!displayAsCost) {
                text = multipleResourceProductionEffectData.Value.ToString();
            } else {
                foreach (MultipleResourceProductionEffectData.ResourceAndValue resourceAndValue in multipleResourceProductionEffectData.ResourceAndValues) {
                    // Clamping per resource stops a surplus in one resource from hiding a
                    // shortfall in another. For example, wood 10 with 5 needed and stone 0 with 5
                    // needed gives 5/10, not 10/10.
                    currentValue += Mathf.Clamp(TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceAndValue.Resource.Id)
                        .CurrentValue, 0, resourceAndValue.NeededValue);
                }

                foreach (MultipleResourceProductionEffectData.ResourceAndValue resourceAndValue in multipleResourceProductionEffectData.ResourceAndValues) {
                    neededValue += resourceAndValue.NeededValue;
                }

                currentValue = Mathf.Clamp(currentValue, 0, neededValue);

                text = currentValue + "/" + neededValue;
            }

            ChangeValue(text);

            if (changeTextColorIfPayable) {
                // Payable only when the clamped sum reaches the full requirement, meaning every
                // resource is fully covered.
                bool isPayable = currentValue >= neededValue;

                AmountNeededText.color = isPayable ? payableTextColor : notPayableTextColor;
            }

            // Notifies tooltip listeners so an open tooltip rebuilds with the new values.
            OnRefreshTooltip?.Invoke();
        }

        private void Start() {
            // TooltipDisplayer may be absent, in which case no tooltip is registered.
            TooltipDisplayer?.SetTooltipClient(this, true);
        }

        public bool CanDisplayTooltip() {
            // Multiple-resource data always allows the tooltip. Otherwise it needs a villager and
            // an unlocked slot. CanGetTooltipContent returns true only for a non-null WorkerSlot,
            // so IsLocked is never read on a null slot.
            return (CanGetTooltipContent() && !WorkerSlot.IsLocked) || ProductionEffectData is MultipleResourceProductionEffectData;
        }

        public virtual bool CanGetTooltipContent() {
            return WorkerSlot?.Villager != null;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText() {
            return Localizer.Get(descriptionLocaKey);
        }

        public ImportanceString[] GetComputationDetailsTooltipTexts() {
            if (ProductionEffectData is not MultipleResourceProductionEffectData multipleResourceProductionEffectData) {
                return null;
            }

            List<ImportanceString> importanceStrings = new();

            foreach (MultipleResourceProductionEffectData.ResourceAndValue resourceAndValue in multipleResourceProductionEffectData.ResourceAndValues) {
                StringBuilder builder = new();

                Run.Resource.Resource resource = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceAndValue.Resource.Id);

                // The resource id doubles as the sprite name, drawn at 80% size before the
                // localized resource name.
                builder.AppendFormat("<size=80%><sprite name=\"{0}\"></size>", resource.Id).AppendUnbreakableSpace()
                    .AppendLocalised(resource.NameLocaKey).AppendUnbreakableSpace().Append(":").AppendSpace();
                // Same per-resource clamp as Refresh, so stock 12 with 5 needed shows "5/5".
                int currentValue = Mathf.Clamp(resource.CurrentValue, 0, resourceAndValue.NeededValue);
                builder.Append("<style=\"Number\">").Append(currentValue).Append("/");
                builder.Append(resourceAndValue.NeededValue).Append("</style>");

                importanceStrings.Add(builder.ToImportanceString());
            }

            return importanceStrings.ToArray();
        }

        public string GetTitleTooltipText() {
            if (ProductionEffectData is not MultipleResourceProductionEffectData multipleResourceProductionEffectData) {
                return null;
            }

            return Localizer.Format(titleLocaKey, Localizer.Get(multipleResourceProductionEffectData.ResourceGroup.NameLocaKey));
        }

        /// <summary>
        /// Starting with an empty handler means the event is never null when invoked.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };
    }
}
