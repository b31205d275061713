/*
 * Tooltip trigger that holds a building and villager set from outside. When both are present, it
 * passes them and its configured display direction to a WorkAbilityTooltip.
 */
using TPLib.UI;
using UnityEngine;
using Kingdom.Run.Town.TownJournal;
using System;
using TPLib;
using Kingdom.Run.Building;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Villager.Work
{
    public class WorkAbilityTooltipDisplayer : TooltipBaseDisplayer
    {
        [SerializeField]
        private Direction displayDirection;

        public Kingdom.Run.Building.Building Building { get; set; }
        public Villager Villager { get; set; }

        
        protected override Type TooltipType => typeof(WorkAbilityTooltip);

        protected override bool CanDisplayTooltip()
        {
            return this.Building != null && this.Villager != null;
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);

            // The cast matches TooltipType. The direction is applied only when the tooltip follows
            // a DirectedFollowElement.
            var workAbilityTooltip = ((WorkAbilityTooltip)tooltip);
            workAbilityTooltip.DirectedFollowElement?.ChangeDirection(this.displayDirection);

            workAbilityTooltip.SetContent(this.Building, this.Villager);
        }
    }
}
