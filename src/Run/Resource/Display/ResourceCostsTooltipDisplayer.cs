/*
 * A displayer that opens a ResourceCostsTooltip and passes it the title key, the description key,
 * the display direction and the costs set through ChangeCosts.
 */
using System;
using UnityEngine;

using TPLib.UI;
using Kingdom.Run.Resource;

namespace Kingdom.Run.Resource.Display
{
    public class ResourceCostsTooltipDisplayer : TooltipBaseDisplayer
    {
        #region Parameters
        [SerializeField]
        private string titleKeyToDisplay = string.Empty;

        [SerializeField]
        private string descriptionKeyToDisplay = string.Empty;

        [SerializeField]
        private Direction displayDirection;
        #endregion

        #region Costs
        public ResourceCosts Costs { get; private set; }

        public void ChangeCosts(ResourceCosts newCosts)
        {
            Costs = newCosts;
        }
        #endregion

        #region Tooltip
        protected override System.Type TooltipType => typeof(ResourceCostsTooltip);
        #endregion

        #region Tooltip methods
        /// <summary>
        /// No tooltip is shown until a title key is set in the inspector and costs have been
        /// assigned; an empty description key is allowed.
        /// </summary>
        protected override bool CanDisplayTooltip()
        {
            return titleKeyToDisplay != string.Empty && Costs != null;
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);

            ResourceCostsTooltip resourceCostsTooltip = (ResourceCostsTooltip)tooltip;

            // The direction is applied only when the tooltip uses a directed follow element.
            resourceCostsTooltip.DirectedFollowElement?.ChangeDirection(displayDirection);

            resourceCostsTooltip.SetContent(titleKeyToDisplay, descriptionKeyToDisplay, Costs);
        }
        #endregion
    }
}
