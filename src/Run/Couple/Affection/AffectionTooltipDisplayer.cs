/*
 * Displayer that opens an AffectionTooltip for the linked couple, only when that couple has an
 * owner. On opening, it turns the tooltip's follow element toward displayDirection before handing
 * it the couple.
 */
using System;
using TPLib.UI;
using TPLib.UI.Tooltips;
using UnityEngine;

namespace Kingdom.Run.Couple.Affection
{
    public class AffectionTooltipDisplayer : TooltipBaseDisplayer
    {
        [SerializeField] private Direction displayDirection;

        protected override Type TooltipType => typeof(AffectionTooltip);
        
        public Couple LinkedCouple { get; private set; }

        /// <summary>
        /// Only stores the couple; it reaches the tooltip in SetTooltipContent.
        /// </summary>
        public void ChangeLinkedCouple(Couple newCouple)
        {
            if (newCouple == LinkedCouple) return;

            LinkedCouple = newCouple;
        }

        protected override bool CanDisplayTooltip()
        {
            return LinkedCouple is { Owner: not null };
        }
        
        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);
            
            var affectionTooltip = (AffectionTooltip) tooltip;
            
            affectionTooltip.DirectedFollowElement?.ChangeDirection(displayDirection);
            affectionTooltip.SetContent(LinkedCouple);
        }
    }
}
