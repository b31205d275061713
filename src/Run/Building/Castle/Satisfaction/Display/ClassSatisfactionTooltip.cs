/*
 * Tooltip for one ClassSatisfaction, showing its title, its value with the step name in the step's
 * color, the current step's effect descriptions and a class description. SetContent moves the
 * change subscription over to the new satisfaction. The text is rebuilt on each content refresh,
 * and on every language change while the tooltip is following an element.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Town;
using System;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Building.Castle.Satisfaction.Display
{
    public class ClassSatisfactionTooltip : TooltipBase
    {
        [SerializeField] private TMPro.TextMeshProUGUI titleText;
        [SerializeField] private TMPro.TextMeshProUGUI valueText;

        [SerializeField] private DataColorTable satisfactionStepColors;
        [SerializeField] private GameObject effectParent;
        [SerializeField] private TMPro.TextMeshProUGUI effectDescriptionText;
        [SerializeField] private TMPro.TextMeshProUGUI descriptionText;

        private int satisfactionCompletion;

        /// <summary>
        /// Null when the base FollowElement is of another type.
        /// </summary>
        public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;
        public ClassSatisfaction LinkedSatisfaction { get; private set; }
        public void SetContent(ClassSatisfaction newSatisfaction)
        {
            // Passing the same instance returns early, so repeating the call does not add a second
            // handler.
            if (newSatisfaction == LinkedSatisfaction) return;

            if (LinkedSatisfaction != null) LinkedSatisfaction.OnSatisfactionChanged -= Refresh;
            if (newSatisfaction != null) newSatisfaction.OnSatisfactionChanged += Refresh;

            LinkedSatisfaction = newSatisfaction;
        }

        protected override void Awake()
        {
            base.Awake();
            // Paired with the removal in OnDestroy, so the static localizer event stops calling
            // this tooltip once it is destroyed.
            Localizer.onLocalize += RefreshTextAndMove;
        }

        protected override bool CanBeDisplayed()
        {
            return LinkedSatisfaction != null;
        }

        protected override void RefreshContent()
        {
            RefreshText();
        }

        private void OnDestroy()
        {
            Localizer.onLocalize -= RefreshTextAndMove;

            if (LinkedSatisfaction != null)
                LinkedSatisfaction.OnSatisfactionChanged -= Refresh;
        }

        private void RefreshText()
        {
            if (LinkedSatisfaction == null)
                return;
            titleText.text = Localizer.Format("SatisfactionTooltip_Title", Localizer.Get(LinkedSatisfaction.Class.NameLocaKey));
            // The value line takes the number, the step color as an RRGGBB hex string and the
            // localized step name.
            valueText.text = Localizer.Format("SatisfactionTooltip_Value",
                  LinkedSatisfaction.CurrentValue, ColorUtility.ToHtmlStringRGB(satisfactionStepColors.GetColorAt(LinkedSatisfaction.CurrentStepIndex)), Localizer.Get($"CastlePopupSatisfaction_LevelName_{LinkedSatisfaction.CurrentStepIndex}"));


            string effectsDescription = string.Empty;
            
            if (LinkedSatisfaction.SatisfactionSteps[LinkedSatisfaction.CurrentStepKey] != null)
            {
                var effects = LinkedSatisfaction.SatisfactionSteps[LinkedSatisfaction.CurrentStepKey].SatisfactionEffects;
                // A newline goes before every effect after the first, so effects A and B give
                // "A\nB".
                if (effects != null)
                    Array.ForEach(effects, (effect) => effectsDescription += (Array.IndexOf(effects, effect) > 0 ? "\n" : string.Empty) + effect.DescriptionLoca);
            }

            // An empty result hides both the effects parent and its text.
            effectParent.SetActive(effectsDescription != string.Empty);
            effectDescriptionText.gameObject.SetActive(effectsDescription != string.Empty);
            effectDescriptionText.text = effectsDescription;

            descriptionText.text = Localizer.Get(LinkedSatisfaction.DescriptionLocaKey);
        }

        private void RefreshTextAndMove()
        {
            // Skips the refresh while the tooltip is not following anything.
            if (DirectedFollowElement.CurrentFollowDatas == null)
                return;

            Refresh();
        }
    }
}
