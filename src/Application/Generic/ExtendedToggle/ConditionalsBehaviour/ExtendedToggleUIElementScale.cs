using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    /// <summary>
    /// Picks a local scale for each target RectTransform.
    /// </summary>
    [Serializable]
    public class ExtendedToggleUIElementScale : ExtendedToggleUIElement<RectTransform>
    {
        [SerializeField] private ExtendedToggleConditionalScale[] extendedToggleConditionalScale;

        public override void UpdateConditional(bool hover, bool isOn)
        {
            UpdateConditional(extendedToggleConditionalScale, hover, isOn);
        }
    }
}
