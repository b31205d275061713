/*
 * Displayer for the child-slot tooltip: it shows only for an occupied slot, then sets the
 * tooltip's direction and passes it the slot together with the town's mentoring minimum age.
 */
using System;
using Kingdom.Application.Generic.Tooltip;
using Kingdom.Run.Town;
using TPLib;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupChildSlotTooltipDisplayer : VillagerSlotTooltipDisplayer
    {
        [SerializeField] private Direction displayDirection;

        protected override Type TooltipType => typeof(HousePopupChildSlotTooltip);

        protected override bool CanDisplayTooltip() { return LinkedVillagerSlot != null && LinkedVillagerSlot.Villager != null; }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);
            // The cast matches the type given by TooltipType.
            var tooltipVillagerSlot = (HousePopupChildSlotTooltip)tooltip;
            tooltipVillagerSlot.DirectedFollowElement?.ChangeDirection(displayDirection);
            tooltipVillagerSlot.SetContent(LinkedVillagerSlot, TownManager.Instance.VillagerOwner.MentoringMinimumAge);
        }
    }
}
