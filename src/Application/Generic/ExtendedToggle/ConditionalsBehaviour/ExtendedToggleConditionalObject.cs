/*
 * Base class for an option. Its serialized condition flags tell ExtendedToggleUIElement when the
 * option applies, and ApplyBehaviour writes the option's value onto one target component.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    [Serializable]
    public  abstract class ExtendedToggleConditionalObject<T> where T : Component
    {
        [SerializeField]  [FormerlySerializedAs("_conditions")] private ExtendedToggleConditions conditions;
        public ExtendedToggleConditions Conditions => conditions;

        public abstract void ApplyBehaviour(T target);
    }
}
