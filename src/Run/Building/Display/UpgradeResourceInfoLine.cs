/*
 * One text line showing a resource icon and a value. When the values differ, it shows the current
 * value tinted, then an arrow and the new value. It also acts as a single-word tooltip client and
 * gives the resource's localized name.
 */
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using TooltipClientInterfaces = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Kingdom.Application.Localisation;
using Kingdom.Application.Generic.Tooltip;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using System;

namespace Kingdom.Run.Building.Display
{
	public class UpgradeResourceInfoLine : MonoBehaviour, TooltipClientInterfaces.ITooltipSingleWordClient
	{
        [SerializeField] private Color currentValueColor;

		[SerializeField] private TextMeshProUGUI completeLineText;

        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        public Resource.Resource TargetedResource { get; set; }
        public float CurrentMultiplier { get; set; }
        public float NewMultiplier { get; set; }

		public void Refresh() {
            // Uses an exact float comparison: Current 6 and New 8 give a tinted "x6", an arrow and
            // "x8", while equal values give the icon and one value.
            if (NewMultiplier != CurrentMultiplier) {
                completeLineText.text = $"<color=#{ColorUtility.ToHtmlStringRGBA(currentValueColor)}><sprite name=\"{TargetedResource.Id}\" color=#{ColorUtility.ToHtmlStringRGBA(currentValueColor)}> x{CurrentMultiplier}</color> <sprite name=\"ArrowRight\"> <sprite name=\"{TargetedResource.Id}\"> x{NewMultiplier}";
            }
            else {
                completeLineText.text = $"<sprite name=\"{TargetedResource.Id}\"> x{CurrentMultiplier}";
            }
        }

        private void Start() {
            // Registers itself when a tooltip displayer is assigned; CanDisplayTooltip then allows
            // the tooltip only once a resource has been set.
            tooltipDisplayer?.SetTooltipClient(this, true);
        }

        public bool CanDisplayTooltip() {
            return TargetedResource != null;
        }

        /// <summary>
        /// Starts with an empty handler, so it is not null before anyone subscribes; this class
        /// does not raise it.
        /// </summary>
        public event Action OnRefreshTooltip = () => {};

        public string GetWord() {
            return Localizer.Get(TargetedResource.NameLocaKey);
        }
    }
}
