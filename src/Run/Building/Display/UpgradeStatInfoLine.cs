/*
 * Stat version of the resource info line: the icon comes from StatIconName set by the caller, the
 * values from the Current and New multipliers, and the tooltip word is the stat's stylized small
 * localized name.
 */
using Framework;
using Kingdom.Run.Stat;
using TMPro;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using TooltipClientInterfaces = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Generic.Tooltip;
using TPLib.UI.Tooltips;
using System;

namespace Kingdom.Run.Building.Display {
    public class UpgradeStatInfoLine : MonoBehaviour, TooltipClientInterfaces.ITooltipSingleWordClient {
        [SerializeField] private Color currentValueColor;

        [SerializeField] private TextMeshProUGUI completeLineText;

        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        public Stat.Stat TargetedStat { get; set; }
        /// <summary>
        /// Names a sprite in the TextMeshPro sprite asset, such as "Health" or "MoraleGood", which
        /// the work-condition panel sets.
        /// </summary>
        public string StatIconName { get; set; }
        public float CurrentMultiplier { get; set; }
        public float NewMultiplier { get; set; }

        public void Refresh() {
            // Differing values give the tinted current value, an arrow and the new value; equal
            // values give one value.
            if (NewMultiplier != CurrentMultiplier) {
                completeLineText.text = $"<color=#{ColorUtility.ToHtmlStringRGBA(currentValueColor)}><sprite name=\"{StatIconName}\" color=#{ColorUtility.ToHtmlStringRGBA(currentValueColor)}> x{CurrentMultiplier}</color> <sprite name=\"ArrowRight\"> <sprite name=\"{StatIconName}\"> x{NewMultiplier}";
            }
            else {
                completeLineText.text = $"<sprite name=\"{StatIconName}\"> x{CurrentMultiplier}";
            }
        }

        private void Start() {
            tooltipDisplayer?.SetTooltipClient(this, true);
        }

        /// <summary>
        /// The tooltip is offered only once a stat has been set.
        /// </summary>
        public bool CanDisplayTooltip() {
            return TargetedStat != null;
        }

        public event Action OnRefreshTooltip = () => { };

        public string GetWord() {
            return TargetedStat.StylizedSmallLocalizedName;
        }
    }
}
