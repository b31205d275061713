using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    /// <summary>
    /// Picks an anchored position for each target RectTransform.
    /// </summary>
    [Serializable]
    public class ExtendedToggleUIElementPositions : ExtendedToggleUIElement<RectTransform>
    {
        [SerializeField] private ExtendedToggleConditionalPositions[] extendedToggleConditionalPositions;

        public override void UpdateConditional(bool hover, bool isOn)
        {
            UpdateConditional(extendedToggleConditionalPositions, hover, isOn);
        }
    }
}
