using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    /// <summary>
    /// Picks active or inactive for each target's GameObject.
    /// </summary>
    [Serializable]
    public class ExtendedToggleUIElementDisplay : ExtendedToggleUIElement<MonoBehaviour>
    {
        [SerializeField] private ExtendedToggleConditionalDisplay[] extendedToggleConditionalDisplays;

        public override void UpdateConditional(bool hover, bool isOn)
        {
            UpdateConditional(extendedToggleConditionalDisplays, hover, isOn);
        }
    }
}
