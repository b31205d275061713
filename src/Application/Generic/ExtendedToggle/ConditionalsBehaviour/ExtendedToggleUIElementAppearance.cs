using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    /// <summary>
    /// Picks a sprite for each target Image.
    /// </summary>
    [Serializable]
    public class ExtendedToggleUIElementAppearance : ExtendedToggleUIElement<Image>
    {
        [SerializeField] private ExtendedToggleConditionalAppearance[] extendedToggleConditionalAppearance;

        public override void UpdateConditional(bool hover, bool isOn)
        {
            UpdateConditional(extendedToggleConditionalAppearance, hover, isOn);
        }
    }
}
