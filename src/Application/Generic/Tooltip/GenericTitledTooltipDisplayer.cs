/*
 * Serves a GenericTitledTooltip whose title key, description key and arrow direction are set in
 * the inspector. A tooltip is offered only when both keys are non-empty. When content is set, the
 * base setup runs first, then the direction is passed on, then the two keys are handed over.
 */
using System;

using UnityEngine;
using TPLib.UI;

namespace Kingdom.Application.Generic.Tooltip
{
    /// <summary>
    /// Generic tooltip displayer
    /// </summary>
    public class GenericTitledTooltipDisplayer : TooltipBaseDisplayer
    {
        [SerializeField]
        private string titleKeyToDisplay = string.Empty;
        [SerializeField]
        private string descriptionKeyToDisplay = string.Empty;

        [SerializeField]
        private Direction displayDirection;

        protected override Type TooltipType => typeof(GenericTitledTooltip);

        protected override bool CanDisplayTooltip()
        {
            return titleKeyToDisplay != String.Empty && descriptionKeyToDisplay != String.Empty;
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);

            // The cast relies on TooltipType naming GenericTitledTooltip; any other tooltip type
            // would make it throw.
            GenericTitledTooltip genericTooltip = (GenericTitledTooltip)tooltip;

            // Skipped when the tooltip has no DirectedFollowElement, so the direction is only
            // applied where one exists.
            genericTooltip.DirectedFollowElement?.ChangeDirection(displayDirection);
            
            genericTooltip.SetContent(titleKeyToDisplay, descriptionKeyToDisplay);
        }
    }
}
