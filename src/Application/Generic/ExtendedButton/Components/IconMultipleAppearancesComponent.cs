/*
 * Button add-on that re-evaluates a set of conditional icon appearances when the pointer enters or
 * leaves the button or when its interactable state changes. Each handler runs the base handler
 * first, then passes the current hover flag and interactable state to every configured appearance,
 * which picks a sprite for its images.
 */
using Kingdom.Application.Generic.ExtendedButton.ConditionalsBehaviour;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Sirenix.Utilities;
using Object = UnityEngine.Object;


namespace Kingdom.Application.Generic.ExtendedButton.Components
{
    public class IconMultipleAppearancesComponent : ExtendedButtonComponent
    {
        [SerializeField]
        private ExtendedButtonUIElementAppearance[] uiElementAppearances;

        public static class Constants
        {
            /// <summary>
            /// ExtendedButton uses this id to list and match this component in its component
            /// picker.
            /// </summary>
            public const string ComponentId = "Icon Multiple Appearances";
        }

        public override string ComponentId => Constants.ComponentId;

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            // Pairs the button's current interactable flag with MouseHover, which this handler
            // does not change; the hover flag comes only from OnMouseHoverChanged.
            ChangeUiElementsAppearances(Button.interactable);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);

            ChangeUiElementsAppearances(Button.interactable);
        }

        public override void InteractableChanged(bool interactable)
        {
            base.InteractableChanged(interactable);
            ChangeUiElementsAppearances(interactable);
        }

        private void ChangeUiElementsAppearances(bool interactable)
        {
            // An unassigned array means there are no appearances, so there is nothing to update.
            if (uiElementAppearances == null)
            {
                return;
            }

            foreach (ExtendedButtonUIElementAppearance uiElementAppeareance in uiElementAppearances)
            {
                uiElementAppeareance.UpdateConditional(MouseHover, interactable);
            }
        }
    }
}
