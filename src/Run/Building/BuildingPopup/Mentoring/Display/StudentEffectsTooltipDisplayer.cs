/*
 * Opens a StudentEffectsTooltip for a slot and passes it the mentoring effects and the slot. The
 * effects and BuildingSlot must be set beforehand, since no tooltip is shown while either is
 * missing or while the slot has no villager.
 */
namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display {
    using Kingdom.Run.Building.Mentoring;
    using System;
    using TPLib.UI;
    using UnityEngine;

    public class StudentEffectsTooltipDisplayer : TooltipBaseDisplayer {
        [SerializeField] private Direction displayDirection;
        public BuildingMentoringEffect[] Effects { get; private set; }
        public BuildingSlot BuildingSlot { get; set; }
        protected override Type TooltipType { get { return typeof(StudentEffectsTooltip); } }

        public void ChangeEffects(BuildingMentoringEffect[] newEffects) {
            this.Effects = newEffects;     
        }

        protected override bool CanDisplayTooltip() {
            return this.BuildingSlot != null && this.BuildingSlot.Villager != null && this.Effects != null;
        }

        protected override void SetTooltipContent(TooltipBase tooltip) {
            base.SetTooltipContent(tooltip);
            // The tooltip is cast to its base type, and the direction is applied only when it has
            // a follow element.
            MentoringEffectsTooltip newTooltip = (MentoringEffectsTooltip)tooltip;
            newTooltip.DirectedFollowElement?.ChangeDirection(this.displayDirection);
            newTooltip.SetContent(Effects, this.BuildingSlot);
        }
    }
}
