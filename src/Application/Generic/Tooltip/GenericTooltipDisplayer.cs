/*
 * Serves a GenericTooltip with one localization key set in the inspector. Display is allowed only
 * when the key is non-empty. When content is set, the base setup runs first and then the key is
 * handed to the tooltip.
 */
using System;

using UnityEngine;
using TPLib.UI;

namespace Kingdom.Application.Generic.Tooltip
{
    /// <summary>
    /// Generic tooltip displayer
    /// </summary>
    public class GenericTooltipDisplayer : TooltipBaseDisplayer
    {
        [SerializeField]
        private string locaKeyToDisplay = string.Empty;

        protected override Type TooltipType => typeof(GenericTooltip);

        protected override bool CanDisplayTooltip()
        {
            return locaKeyToDisplay != String.Empty;
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);

            // Relies on TooltipType naming GenericTooltip; any other tooltip type would make this
            // cast throw.
            GenericTooltip genericTooltip = (GenericTooltip)tooltip;

            genericTooltip.SetContent(locaKeyToDisplay);
        }
    }
}
