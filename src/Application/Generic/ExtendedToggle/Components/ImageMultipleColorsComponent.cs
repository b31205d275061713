/*
 * Recolours configured images to match hover and on state. Pointer enter, pointer exit and value
 * changes each pass the current hover flag and on state to every ExtendedToggleUIElementColor,
 * which picks the matching colour option. The owning ExtendedToggle sets the inherited MouseHover
 * flag before calling any of these handlers.
 */
using Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class ImageMultipleColorsComponent : ExtendedToggleComponent
    {
        [SerializeField] private ExtendedToggleUIElementColor[] uiElementColors;

        public override string ComponentId => Constants.ComponentId;
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Pointer events carry no on state, so the toggle's current value is read; MouseHover
            // already holds the new hover flag.
            ChangeUiElementsColors(Toggle.isOn);
        }
        
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            ChangeUiElementsColors(Toggle.isOn);
        }
        
        public override void ToggleValueChanged(bool isOn)
        {
            base.ToggleValueChanged(isOn);
            ChangeUiElementsColors(isOn);
        }

        private void ChangeUiElementsColors(bool isOn)
        {
            // An unset array means there are no elements to recolour.
            if (uiElementColors == null) return;
            foreach (ExtendedToggleUIElementColor uiElementColor in uiElementColors)
            {
                uiElementColor.UpdateConditional(MouseHover, isOn);
            }
        }
        
        public static class Constants
        {
            public const string ComponentId = "Image Multiple Colors";
        }
    }
}
