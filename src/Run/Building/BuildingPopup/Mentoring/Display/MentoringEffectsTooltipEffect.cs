/*
 * Shows a single mentoring effect as an icon plus a localized description, keeping the effect set
 * by ChangeEffect until Refresh or a localization refresh applies it.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.Mentoring;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display
{
    public class MentoringEffectsTooltipEffect : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI effectDescription;
        [SerializeField] private Image effectIcon;

        private BuildingMentoringEffect linkedEffect;

        /// <summary>
        /// Only stores the effect; nothing is drawn until Refresh is called.
        /// </summary>
        public void ChangeEffect(BuildingMentoringEffect mentoringEffect)
        {
            if (mentoringEffect == linkedEffect)
            {
                return;
            }

            linkedEffect = mentoringEffect;
        }

        public void Refresh()
        {
            if (linkedEffect == null)
            {
                return;
            }
            
            effectIcon.sprite = linkedEffect.TooltipSprite;
            
            RefreshText();
        }

        /// <summary>
        /// Overrides the localized-behaviour hook and rewrites only the description text, so the
        /// icon is not reassigned when this runs alone; a null effect leaves the text as it was.
        /// </summary>
        protected override void RefreshText()
        {
            if (linkedEffect == null)
            {
                return;
            }
            
            effectDescription.text = linkedEffect.DescriptionLoca;
        }
    }
}
