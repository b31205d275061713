/*
 * Opens the mentor effects tooltip for a building slot. It holds the effects and slot it passes
 * on, and the side on which the tooltip should appear.
 */
using System;
using Kingdom.Run.Building.Mentoring;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display
{
    public class MentorEffectsTooltipDisplayer : TooltipBaseDisplayer
    {
        [SerializeField] private Direction displayDirection;
        
        public BuildingMentoringEffect[] Effects { get; private set; }
        public BuildingSlot BuildingSlot { get; set; }

        /// <summary>
        /// Tells the base displayer which tooltip type to open.
        /// </summary>
        protected override Type TooltipType => typeof(MentorEffectsTooltip);

        public void ChangeEffects(BuildingMentoringEffect[] newEffects)
        {
            Effects = newEffects;
        }
        
        /// <summary>
        /// Requires an occupied slot and an assigned effects array; an empty array passes here and
        /// is left to the tooltip's own CanBeDisplayed check.
        /// </summary>
        protected override bool CanDisplayTooltip()
        {
            return BuildingSlot != null
                   && BuildingSlot.Villager != null
                   && Effects != null;
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);

            // The cast is to the abstract base, so any MentoringEffectsTooltip subclass is filled
            // the same way; the direction is applied only when the tooltip follows a directed
            // element.
            MentoringEffectsTooltip mentorEffectsTooltip = (MentoringEffectsTooltip)tooltip;
            mentorEffectsTooltip.DirectedFollowElement?.ChangeDirection(displayDirection);
            mentorEffectsTooltip.SetContent(Effects, BuildingSlot);
        }
    }
}
