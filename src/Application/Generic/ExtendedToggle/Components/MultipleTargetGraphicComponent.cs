/*
 * Fades every listed graphic fully in while the toggle is on or hovered, and fully out otherwise,
 * by setting each canvas renderer's alpha to 1 or 0. This happens only on value changes, so
 * pointer events alone do not update it.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;


namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class MultipleTargetGraphicComponent : ExtendedToggleComponent
    {
        [SerializeField] private Graphic[] graphics;

        public override string ComponentId => Constants.ComponentId;
        public override void ToggleValueChanged(bool isOn)
        {
            base.ToggleValueChanged(isOn);
            foreach (Graphic graphic in graphics)
            {
                graphic.canvasRenderer.SetAlpha(isOn || MouseHover ? 1 : 0);
            }
        }

        public static class Constants
        {
            public const string ComponentId = "Multiple Target Graphic";
        }
    }
}
