// Replacement for the studio's TPLib library (TPLib.UI.TooltipBaseDisplayer): shows a tooltip of a given type while the pointer is over its object.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TPLib.UI
{
    /// <summary>
    /// On pointer enter, when CanDisplayTooltip, the tooltip of TooltipType gets its content (SetTooltipContent) and is
    /// displayed; on pointer exit, or when the displayer is disabled, it is hidden.
    /// </summary>
    public abstract class TooltipBaseDisplayer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        TooltipBase shownTooltip;

        protected abstract Type TooltipType { get; }

        /// <summary>The tooltip this displayer shows.</summary>
        protected virtual TooltipBase GetTooltip() => TooltipBase.Find(TooltipType);

        protected virtual bool CanDisplayTooltip() => true;

        /// <summary>Makes the tooltip follow this displayer's transform.</summary>
        protected virtual void SetTooltipContent(TooltipBase tooltip)
        {
            if (tooltip != null && tooltip.FollowElement != null)
                tooltip.FollowElement.ChangeTarget(transform);
        }

        protected virtual void DisplayTooltip(bool display)
        {
            if (display)
            {
                if (!CanDisplayTooltip())
                    return;
                TooltipBase tooltip = GetTooltip();
                if (tooltip == null)
                {
                    Debug.LogWarning($"No {TooltipType?.Name} tooltip to display for {name}.", this);
                    return;
                }

                SetTooltipContent(tooltip);
                tooltip.Display();
                shownTooltip = tooltip;
            }
            else if (shownTooltip != null)
            {
                shownTooltip.Hide();
                shownTooltip = null;
            }
        }

        /// <summary>The tooltip this displayer shows now, if any.</summary>
        protected TooltipBase ShownTooltip => shownTooltip != null && shownTooltip.Displayed ? shownTooltip : null;

        public virtual void OnPointerEnter(PointerEventData eventData) => DisplayTooltip(true);

        public virtual void OnPointerExit(PointerEventData eventData) => DisplayTooltip(false);

        protected virtual void OnDisable()
        {
            if (ShownTooltip != null)
                DisplayTooltip(false);
        }
    }
}
