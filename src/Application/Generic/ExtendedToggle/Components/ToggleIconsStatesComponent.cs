/*
 * Keeps exactly one of two objects active: the on object while the toggle is on or hovered, the
 * off object otherwise. Both are refreshed on pointer enter, pointer exit and value changes.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class ToggleIconsStatesComponent : ExtendedToggleComponent
    {
        [SerializeField] private GameObject isOnImage;
        [SerializeField] private GameObject isOffImage;

        public override string ComponentId => Constants.ComponentId;
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            isOnImage.SetActive(Toggle.isOn || MouseHover);
            // The off object is set to the inverse of the on object's activeSelf, read just after
            // it was set, so the two are never shown together.
            isOffImage.SetActive(!isOnImage.activeSelf);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            isOnImage.SetActive(Toggle.isOn || MouseHover);
            isOffImage.SetActive(!isOnImage.activeSelf);
        }

        public override void ToggleValueChanged(bool isOn)
        {
            base.ToggleValueChanged(isOn);
            isOnImage.SetActive(isOn || MouseHover);
            isOffImage.SetActive(!isOnImage.activeSelf);
        }

        public static class Constants
        {
            public const string ComponentId = "Toggle Icons States";
        }
    }
}
