/*
 * Rescales configured RectTransforms to match hover and on state. Pointer enter, pointer exit and
 * value changes each pass the current hover flag and on state to every
 * ExtendedToggleUIElementScale, which picks the matching scale option. The owning ExtendedToggle
 * sets the inherited MouseHover flag before calling any of these handlers.
 */
using System;
using Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class ObjectMultipleScalesComponent : ExtendedToggleComponent
    {
        [SerializeField] private ExtendedToggleUIElementScale[] uiElementScales;

        public override string ComponentId => Constants.ComponentId;
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Pointer events carry no on state, so the toggle's current value is read; MouseHover
            // already holds the new hover flag.
            ChangeUiElementsScales(Toggle.isOn);
        }
        
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            ChangeUiElementsScales(Toggle.isOn);
        }
        
        public override void ToggleValueChanged(bool isOn)
        {
            base.ToggleValueChanged(isOn);
            ChangeUiElementsScales(isOn);
        }

        private void ChangeUiElementsScales(bool isOn)
        {
            // An unset array means there are no elements to rescale.
            if (uiElementScales == null) 
                return;
            foreach (ExtendedToggleUIElementScale uiElementScale in uiElementScales)
            {
                uiElementScale.UpdateConditional(MouseHover,isOn);
            }
        }
        
        public static class Constants
        {
            public const string ComponentId = "Object Multiple Scales";
        }
    }
}
