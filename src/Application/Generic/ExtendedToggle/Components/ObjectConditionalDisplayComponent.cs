/*
 * Shows or hides configured objects to match hover and on state. Pointer enter, pointer exit and
 * value changes each pass the current hover flag and on state to every
 * ExtendedToggleUIElementDisplay, which picks the matching visibility option. The owning
 * ExtendedToggle sets the inherited MouseHover flag before calling any of these handlers.
 */
using System;
using Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class ObjectConditionalDisplayComponent  : ExtendedToggleComponent
    {
        [SerializeField] private ExtendedToggleUIElementDisplay[] uiElementDisplays;

        public override string ComponentId => Constants.ComponentId;
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Pointer events carry no on state, so the toggle's current value is read; MouseHover
            // already holds the new hover flag.
            ChangeUiElementsDisplay(Toggle.isOn);
            
        }
        
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            ChangeUiElementsDisplay(Toggle.isOn);
        }
        
        public override void ToggleValueChanged(bool isOn)
        {
            base.ToggleValueChanged(isOn);
            ChangeUiElementsDisplay(isOn);
        }

        private void ChangeUiElementsDisplay(bool isOn)
        {
            // An unset array means there are no objects to show or hide.
            if (uiElementDisplays == null) return;
            foreach (ExtendedToggleUIElementDisplay uiElementDisplay in uiElementDisplays)
            {
                uiElementDisplay.UpdateConditional(MouseHover, isOn);
            }
        }
        
        public static class Constants
        {
            public const string ComponentId = "Object Conditional Display";
        }
    }
}
