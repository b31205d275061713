/*
 * One sprite option: when its element selects it for the current hover and on state, it assigns
 * the sprite to each target image. GetSprite returns that same sprite.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    [Serializable]
    public class ExtendedToggleConditionalAppearance : ExtendedToggleConditionalObject<Image>
    {
        [SerializeField] private Sprite sprite;

        public Sprite GetSprite()
        {
            return sprite;
        }
        
        public override void ApplyBehaviour(Image target)
        {
            target.sprite = sprite;
        }
    }
}
