/*
 * Moves configured RectTransforms to match hover and on state. Pointer enter, pointer exit and
 * value changes each pass the current hover flag and on state to every
 * ExtendedToggleUIElementPositions, which picks the matching position option. The owning
 * ExtendedToggle sets the inherited MouseHover flag before calling any of these handlers.
 */
using Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class IconMultiplePositionsComponent : ExtendedToggleComponent
    {
        [SerializeField] private ExtendedToggleUIElementPositions[] uiElementPositionsArray;

        public override string ComponentId => Constants.ComponentId;
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Pointer events carry no on state, so the toggle's current value is read; MouseHover
            // already holds the new hover flag.
            ChangeUiElementsPosition(Toggle.isOn);
            
        }
        
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            ChangeUiElementsPosition(Toggle.isOn);
        }
        
        public override void ToggleValueChanged(bool isOn)
        {
            base.ToggleValueChanged(isOn);
            ChangeUiElementsPosition(isOn);
            
        }


        /// <summary>
        /// This method is public, so callers can reapply positions for a given on state; it
        /// combines that state with the last hover flag the owner reported.
        /// </summary>
        public void ChangeUiElementsPosition(bool isOn)
        {
            if (uiElementPositionsArray == null) return;
            foreach (ExtendedToggleUIElementPositions uiElementPositions in uiElementPositionsArray)
            {
                uiElementPositions.UpdateConditional(MouseHover, isOn);
            }
        }

        public static class Constants
        {
            public const string ComponentId = "Icon Multiple Positions";
        }
    }
}
