using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    /// <summary>
    /// Picks a color for each target Image.
    /// </summary>
    [Serializable]
    public class ExtendedToggleUIElementColor : ExtendedToggleUIElement<Image>
    {
        [SerializeField] private ExtendedToggleConditionalColor[] extendedToggleConditionalColors;

        public override void UpdateConditional(bool hover, bool isOn)
        {
            UpdateConditional(extendedToggleConditionalColors, hover, isOn);
        }
    }
}
