/*
 * Base class for button add-ons that must sit beside an ExtendedButton. It stores the BetterButton
 * it was initialised with and a hover flag set through OnMouseHoverChanged, and exposes empty
 * virtual handlers that subclasses override.
 */
using Framework.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Kingdom.Application.Generic.ExtendedButton
{
    [RequireComponent(typeof(ExtendedButton))]
    public abstract class ExtendedButtonComponent : MonoBehaviour
    {
        [SerializeField]
        private BetterButton button;

        public void Init(BetterButton newButton)
        {
            button = newButton;
        }

        public abstract string ComponentId { get; }

        protected bool MouseHover { get; set; }

        protected BetterButton Button => button;

        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void InteractableChanged(bool interactable) { }
        
        /// <summary>
        /// Subclasses read the stored flag later when they choose appearances.
        /// </summary>
        public virtual void OnMouseHoverChanged(bool mouseHover)
        {
            MouseHover = mouseHover;
        }
    }
}
