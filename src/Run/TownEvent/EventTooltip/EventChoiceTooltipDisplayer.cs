/*
 * Holds the event choice for one UI element and shows it in the shared choice tooltip obtained
 * from UILinker. The tooltip reference is fetched lazily on first use, either when displaying or
 * when setting content. Before each display, it pushes the arrow direction, the follow direction
 * and the choice into that tooltip. Its display gate is stricter than the tooltip's own: effects
 * must also have descriptions.
 */
using Kingdom.Application.Generic;
using TPLib;
using TPLib.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Run.TownEvent.EventTooltip
{
    public class EventChoiceTooltipDisplayer : TooltipBaseDisplayer
    {
        [SerializeField] private Direction displayDirection;
        [SerializeField] private Direction backgroundArrowDirection;

        public EventChoice EventChoice { get; private set; }
        
        private EventChoiceTooltip eventChoiceTooltip;
        
        protected override System.Type TooltipType => typeof(EventChoiceTooltip);

        public void ChangeChoice(EventChoice newChoice)
        {
            if (newChoice == EventChoice)
                return;
            
            EventChoice = newChoice;
        }

        protected override bool CanDisplayTooltip()
        {
            // Requires effect descriptions as well as effects, so choices whose effects have no
            // descriptions show no tooltip unless sub-event feedback applies.
            return EventChoice != null && (EventChoice.HasEffects && EventChoice.HasEffectDescriptions || EventChoice.HasSubEvents && EventChoice.ShouldShowSubEventFeedback);
        }

        protected override void DisplayTooltip(bool display)
        {
            if (eventChoiceTooltip == null)
            {
                eventChoiceTooltip = TPSingleton<UILinker>.Instance.DefaultEventChoiceTooltip;
            }
            
            if (display)
            {
                // Content is pushed before Display so the tooltip refreshes with this displayer's
                // choice, since the instance is shared.
                SetTooltipContent(eventChoiceTooltip);
                eventChoiceTooltip.Display();
            }
            else
            {
                eventChoiceTooltip.Hide();
            }
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            if (eventChoiceTooltip == null)
            {
                eventChoiceTooltip = TPSingleton<UILinker>.Instance.DefaultEventChoiceTooltip;
            }
            
            // Passes the cached shared tooltip, not the tooltip argument.
            base.SetTooltipContent(eventChoiceTooltip);

            eventChoiceTooltip.BackgroundArrowDirection = backgroundArrowDirection;
            eventChoiceTooltip.DirectedFollowElement?.ChangeDirection(displayDirection);
            eventChoiceTooltip.SetContent(EventChoice);
        }
    }
}
