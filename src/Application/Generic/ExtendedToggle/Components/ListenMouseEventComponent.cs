/*
 * Exposes pointer click, enter and exit as inspector-assigned UnityEvents, raising each one after
 * the base handler. The owning ExtendedToggle forwards clicks only when its Selectable is
 * interactable and the toggle is off or in a group that allows switching off. It forwards enter
 * and exit only while the Selectable is interactable.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class ListenMouseEventComponent : ExtendedToggleComponent
    {
        /// <summary>
        /// Each event is created up front, so it exists before any listener is assigned.
        /// </summary>
        [SerializeField] private UnityEvent onPointerClick = new();
        [SerializeField] private UnityEvent onPointerEnter = new();
        [SerializeField] private UnityEvent onPointerExit = new();

        public override string ComponentId => Constants.ComponentId;
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            onPointerClick?.Invoke();
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            onPointerEnter?.Invoke();
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            onPointerExit?.Invoke();
        }

        public static class Constants
        {
            public const string ComponentId = "Listen Mouse Events";
        }
    }
}
