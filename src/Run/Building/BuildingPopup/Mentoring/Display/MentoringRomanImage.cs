/*
 * Roman numeral image for the mentoring view that swaps each part of the numeral between a normal
 * sprite and an invalid sprite.
 */
using System;
using Kingdom.Application.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display
{
    public class MentoringRomanImage : RomanImage
    {
        [SerializeField] private MentoringRomanImageAndSkins[] mentoringRomanImageAndSkins;
        
        /// <summary>
        /// Pairs one Image with its two skins; it is serializable so the pairs can be set in the
        /// inspector.
        /// </summary>
        [Serializable]
        public struct MentoringRomanImageAndSkins
        {
            [SerializeField] private Image image;
            [SerializeField] private Sprite normalSprite;
            [SerializeField] private Sprite invalidSprite;

            public Image Image => image;
            public Sprite NormalSprite => normalSprite;
            public Sprite InvalidSprite => invalidSprite;
        }
        
        /// <summary>
        /// Passing true applies each pair's invalid sprite, and false applies its normal one.
        /// </summary>
        public void ChangeSkin(bool invalidMentoring)
        {
            foreach (MentoringRomanImageAndSkins mentoringRomanImageSkin in mentoringRomanImageAndSkins)
            {
                mentoringRomanImageSkin.Image.sprite = invalidMentoring ? mentoringRomanImageSkin.InvalidSprite : mentoringRomanImageSkin.NormalSprite;
            }
        }
    }
}
