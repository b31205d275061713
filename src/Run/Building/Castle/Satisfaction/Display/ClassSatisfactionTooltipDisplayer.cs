/*
 * Opens a ClassSatisfactionTooltip for a chosen ClassSatisfaction and refuses to display until one
 * is set. When content is set, it turns the tooltip toward the configured direction. It then fills
 * the tooltip with the castle's satisfaction entry whose Id matches the chosen one.
 */
using Kingdom.Run.Town;
using System;
using TPLib;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.Satisfaction.Display
{
    public class ClassSatisfactionTooltipDisplayer : TooltipBaseDisplayer
    {
        [SerializeField] private Direction displayDirection;

        public ClassSatisfaction ClassSatisfaction { get; private set; }

        protected override Type TooltipType => typeof(ClassSatisfactionTooltip);

        public void ChangeClassSatisfaction(ClassSatisfaction newClassSatisfaction)
        {
            if (newClassSatisfaction == ClassSatisfaction)
                return;
            ClassSatisfaction = newClassSatisfaction;
        }

        protected override bool CanDisplayTooltip()
        {
            return ClassSatisfaction != null;
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);
            var satisfactionTooltip = tooltip as ClassSatisfactionTooltip;
            satisfactionTooltip.DirectedFollowElement?.ChangeDirection(displayDirection);
            // The castle's entry is looked up by Id on every content set, rather than the stored
            // reference being passed on directly.
            satisfactionTooltip.SetContent(TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[ClassSatisfaction.Id]);
        }
    }
}
