// Replacement for the studio's TPLib library (TPLib.UI.TooltipBase): a tooltip panel, shown on a target and refreshed by its content.
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace TPLib.UI
{
    /// <summary>
    /// Display shows the panel (when CanBeDisplayed) and follows its target with the FollowElement found on the panel;
    /// Refresh rebuilds the content (or hides the panel when it can no longer be shown); Hide hides it.
    /// Each tooltip type registers its live instance, found by the displayers with Find.
    /// </summary>
    public abstract class TooltipBase : SerializedMonoBehaviour
    {
        static readonly Dictionary<Type, TooltipBase> instances = new Dictionary<Type, TooltipBase>();

        /// <summary>The panel of the tooltip, rebuilt by subclasses when their content changes.</summary>
        [SerializeField] protected RectTransform tooltipPanel;

        public FollowElement FollowElement { get; private set; }

        public bool Displayed { get; private set; }

        protected virtual void Awake()
        {
            FollowElement = GetComponent<FollowElement>();
            instances[GetType()] = this;
        }

        /// <summary>The live tooltip of this type (or of a type derived from it), inactive ones included.</summary>
        public static TooltipBase Find(Type tooltipType)
        {
            if (instances.TryGetValue(tooltipType, out TooltipBase tooltip) && tooltip != null)
                return tooltip;
            tooltip = instances.Values.FirstOrDefault(candidate => candidate != null && tooltipType.IsInstanceOfType(candidate))
                      ?? FindObjectsOfType<TooltipBase>(true).FirstOrDefault(tooltipType.IsInstanceOfType);
            if (tooltip != null && tooltip.FollowElement == null)
                tooltip.FollowElement = tooltip.GetComponent<FollowElement>();
            return tooltip;
        }

        public void Display()
        {
            if (!CanBeDisplayed())
            {
                Hide();
                return;
            }

            Displayed = true;
            gameObject.SetActive(true);
            if (FollowElement != null)
                FollowElement.StartUseBy(this);
            Refresh();
        }

        public virtual void Refresh()
        {
            if (!CanBeDisplayed())
            {
                Hide();
                return;
            }

            RefreshContent();
            if (FollowElement != null)
                FollowElement.AutoMove();
        }

        public virtual void Hide()
        {
            Displayed = false;
            if (FollowElement != null)
                FollowElement.StopUseBy(this);
            gameObject.SetActive(false);
        }

        protected virtual bool CanBeDisplayed() => true;

        protected abstract void RefreshContent();
    }
}
