/*
 * Base class for behaviours driven by ExtendedToggle. The owner calls OnMouseHoverChanged before
 * each forwarded event, so MouseHover is current inside every override. Subclasses override only
 * the events they react to and read the Toggle set through Init or the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle
{
    /// <summary>
    /// Unity adds an ExtendedToggle when a subclass is added to an object that lacks one.
    /// </summary>
    [RequireComponent(typeof(ExtendedToggle))]
    public abstract class ExtendedToggleComponent : MonoBehaviour
    {
        [SerializeField] private Toggle toggle;
        protected bool MouseHover { get; set; }
    
        protected Toggle Toggle => toggle;
        public abstract string ComponentId { get; }
        public void Init(Toggle newToggle)
        {
            toggle = newToggle;
        }
    
        // Override this to handle toggle component behavior
        public virtual void OnPointerClick(PointerEventData eventData){}
        public virtual void OnPointerEnter(PointerEventData eventData){}
        public virtual void OnPointerExit(PointerEventData eventData){}
        public virtual void ToggleValueChanged(bool isOn){}
        public virtual void OnMouseHoverChanged(bool mouseHover)
        {
            MouseHover = mouseHover;
        }
    }
}
