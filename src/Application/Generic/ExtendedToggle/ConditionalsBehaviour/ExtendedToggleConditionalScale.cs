/*
 * One scale option that sets each target's local scale. The scale starts at one, so an untouched
 * option keeps the original size.
 */
using System;
using UnityEngine;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    [Serializable]
    public class ExtendedToggleConditionalScale : ExtendedToggleConditionalObject<RectTransform>
    {
        [SerializeField] private Vector3 scale = Vector3.one;
        public override void ApplyBehaviour(RectTransform target)
        {
            target.localScale = scale;
        }
    }
}
