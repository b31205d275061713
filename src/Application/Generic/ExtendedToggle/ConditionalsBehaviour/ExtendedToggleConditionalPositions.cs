/*
 * One position option that sets each target's anchored position. It copies the position from a
 * reference RectTransform when one is assigned, and uses the fixed vector otherwise.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    [Serializable]
    public class ExtendedToggleConditionalPositions : ExtendedToggleConditionalObject<RectTransform>
    {
        [SerializeField] private Vector2 position;
        [SerializeField] private RectTransform positionObject;

        public override void ApplyBehaviour(RectTransform target)
        {
            target.anchoredPosition = positionObject?.anchoredPosition ??  position ;
        }
    }
}
