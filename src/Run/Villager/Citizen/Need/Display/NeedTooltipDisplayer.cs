/*
 * Feeds a QuantifiedNeed into the NeedTooltip type and turns the tooltip toward the configured
 * direction. Its own CanDisplayTooltip returns false. ChangeNeed displays the tooltip again with
 * the new need only when the tooltip is already showing the previous need's resource.
 */
using TPLib.UI;
using System;
using UnityEngine;
using Kingdom.Run.Villager.Citizen.Need.NeedEffect;

namespace Kingdom.Run.Villager.Citizen.Need.Display
{
    public class NeedTooltipDisplayer : TooltipBaseDisplayer
    {
        [SerializeField]
        private Direction displayDirection;

        private NeedTooltip needTooltip = null;

        public QuantifiedNeed Need { get; private set; } = null;

        protected override Type TooltipType => typeof(NeedTooltip);

        #region API
        public void ChangeNeed(QuantifiedNeed newNeed)
        {
            if (newNeed == Need)
            {
                return;
            }

            // Computed before Need is replaced, because it compares the shown tooltip's resource
            // id with the old need's id.
            bool tooltipDisplayed = needTooltip != null && Need != null && needTooltip.Displayed && needTooltip.LinkedNeed != null && needTooltip.LinkedNeed.Need.ResourceNeeded.Id == Need.Need.ResourceNeeded.Id;
            Need = newNeed;

            if (tooltipDisplayed)
            {
                SetTooltipContent(needTooltip);
                needTooltip.Display();
            }
        }
        #endregion API

        #region Inheritance
        protected override bool CanDisplayTooltip()
        {
            return false;
        }


        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);

            // Cached so that ChangeNeed can later check whether this tooltip is still displayed.
            needTooltip = tooltip as NeedTooltip;
            needTooltip.DirectedFollowElement?.ChangeDirection(displayDirection);
            needTooltip.SetContent(Need);
        }
        #endregion Inheritance
    }
}
