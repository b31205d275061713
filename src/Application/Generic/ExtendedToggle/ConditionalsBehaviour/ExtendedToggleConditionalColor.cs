/*
 * One colour option: when its element selects it for the current hover and on state, it assigns
 * the colour to each target image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    [Serializable]
    public class ExtendedToggleConditionalColor : ExtendedToggleConditionalObject<Image>
    {
        [SerializeField] private Color color;

        public override void ApplyBehaviour(Image target)
        {
            target.color = color;
        }
    }
}
