/*
 * Swaps sprites on configured images to match hover and on state. Pointer enter, pointer exit and
 * value changes each pass the current hover flag and on state to every
 * ExtendedToggleUIElementAppearance, which picks the matching sprite option. The owning
 * ExtendedToggle sets the inherited MouseHover flag before calling any of these handlers.
 */
using Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class IconMultipleAppearancesComponent : ExtendedToggleComponent
    {
        [SerializeField] private ExtendedToggleUIElementAppearance[] uiElementAppearances;

        public override string ComponentId => Constants.ComponentId;
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Pointer events carry no on state, so the toggle's current value is read instead;
            // MouseHover already holds the new hover flag.
            ChangeUiElementsAppearances(Toggle.isOn);
            
        }
        
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            ChangeUiElementsAppearances(Toggle.isOn);
        }
        
        public override void ToggleValueChanged(bool isOn)
        {
            base.ToggleValueChanged(isOn);
            ChangeUiElementsAppearances(isOn);
        }

        private void ChangeUiElementsAppearances(bool isOn)
        {
            // An unset array means there are no elements to update.
            if (uiElementAppearances == null) return;
            foreach (ExtendedToggleUIElementAppearance uiElementAppearance in uiElementAppearances)
            {
                uiElementAppearance.UpdateConditional(MouseHover, isOn);
            }
        }
        public static class Constants
        {
            public const string ComponentId = "Icon Multiple Appearances";
        }
    }
}
