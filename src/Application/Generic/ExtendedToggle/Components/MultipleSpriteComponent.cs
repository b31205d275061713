/*
 * Shows isOnSprite on the toggle's own image while the toggle is on or hovered, and defaultSprite
 * otherwise. The sprite updates only on value changes, so hovering alone does not swap it until
 * the owner next reports a value.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class MultipleSpriteComponent : ExtendedToggleComponent
    {
        [SerializeField] private Sprite defaultSprite;
        [SerializeField] private Sprite isOnSprite;

        public override string ComponentId => Constants.ComponentId;
        public override void ToggleValueChanged(bool isOn)
        {
            base.ToggleValueChanged(isOn);
            Toggle.image.sprite = isOn || MouseHover ? isOnSprite : defaultSprite;
        }

        public static class Constants
        {
            public const string ComponentId = "Multiple Sprite";
        }
    }
}
