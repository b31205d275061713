/*
 * Fills the tooltip for a whole service: name, completion percentage colored by the current step,
 * sources, the current step's effects and the description. SetContent keeps Refresh subscribed to
 * the linked service's value changes only, so the tooltip updates while shown. RefreshContent
 * computes completion before the text, because the value text reads it. Language changes re-run
 * Refresh while the follow element has follow data.
 */
namespace Kingdom.Run.Service.Display
{
    using TMPro;
    using UnityEngine;
    using System;
    using TPLib;
    using TPLib.Localization;
    using TPLib.UI;
    using Kingdom.Run.Service.ServiceEffect;
    using Kingdom.Run.Villager.Trait.Display;

    public class ServiceTooltip : TooltipBase
    {
        /// <summary>
        /// Null when the follow element is not a DirectedFollowElement; the displayer calls
        /// ChangeDirection through a null check.
        /// </summary>
        public DirectedFollowElement DirectedFollowElement => this.FollowElement as DirectedFollowElement;

        public Service LinkedService { get; private set; }

        #region #FIELDS_SECTION ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        [Header("Texts")]
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI valueText = null;
        [SerializeField] private TextMeshProUGUI sourceText = null;
        [SerializeField] private DataColorTable serviceStepColors = null;
        [SerializeField] private GameObject effectParent = null;
        [SerializeField] private TextMeshProUGUI effectDescriptionText = null;
        [SerializeField] private TextMeshProUGUI descriptionText = null;

        [Header("Trait Display")]
        [SerializeField] private TraitDescriptionDisplay traitDescriptionDisplay = null;

        /// <summary>
        /// Completion as a whole percentage, set by RefreshValues and read by RefreshText.
        /// </summary>
        private int serviceCompletion;

        #endregion
        #region #UNITY ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        protected override void Awake()
        {
            base.Awake();
            Localizer.onLocalize += this.RefreshTextAndMove;
        }

        protected override bool CanBeDisplayed()
        {
            return this.LinkedService != null;
        }

        protected override void RefreshContent()
        {
            // Order matters: RefreshText formats serviceCompletion, which would be stale if the
            // values were refreshed after it.
            this.RefreshValues();
            this.RefreshText();
        }

        private void OnDestroy()
        {
            Localizer.onLocalize -= this.RefreshTextAndMove;
            if (this.LinkedService != null) this.LinkedService.OnValueChanged -= this.Refresh;
        }

        #endregion

        public void SetContent(Service newService)
        {
            if (newService == this.LinkedService) return;

            // Moves the handler from the old service to the new one so only one service drives
            // refreshes; OnDestroy removes the last one.
            if (this.LinkedService != null) this.LinkedService.OnValueChanged -= this.Refresh;
            if (newService != null)         newService.OnValueChanged             += this.Refresh;

            this.LinkedService = newService;
        }

        private void RefreshText()
        {
            if (this.LinkedService == null) return;
            this.titleText.text = Localizer.Get(this.LinkedService.NameLocaKey);
            // The value color comes from the table entry at the current step index, written as an
            // RGB hex string without a leading '#'.
            this.valueText.text = Localizer.Format("Service_Tooltip_Value", ColorUtility.ToHtmlStringRGB(this.serviceStepColors.GetColorAt(this.LinkedService.CurrentStepIndex)), this.serviceCompletion);
            this.sourceText.text = this.LinkedService.GetSourcesDetails();

            string effectsDescription = string.Empty;

            // Unlike the step tooltip, this reads the current step directly through
            // CurrentStepKey.
            if (this.LinkedService.ServiceSteps[this.LinkedService.CurrentStepKey] != null)
            {
                var serviceEffects = this.LinkedService.ServiceSteps[this.LinkedService.CurrentStepKey].ServiceEffects;
                
                if (serviceEffects != null)
                {
                    // Descriptions are joined with a newline before each effect after the first,
                    // so effects A and B become two lines.
                    Array.ForEach(serviceEffects, (effect) => { effectsDescription += ((Array.IndexOf(serviceEffects, effect) > 0 ? "\n" : string.Empty) + effect.DescriptionLoca); });
                    // Only a random-trait first effect updates the trait description; otherwise it
                    // keeps its last trait.
                    if (serviceEffects.Length > 0 && serviceEffects[0] is RandomAddTraitServiceEffect randomEffect)
                    {
                        this.traitDescriptionDisplay.ChangeTrait(randomEffect.TraitToAdd);
                        this.traitDescriptionDisplay.Refresh();
                    }
                }
            }
            
            // Both the effect block and its text are hidden when the step has no descriptions.
            this.effectParent.SetActive(effectsDescription != string.Empty);
            this.effectDescriptionText.gameObject.SetActive(effectsDescription != string.Empty);
            this.effectDescriptionText.text = effectsDescription;

            this.descriptionText.text = Localizer.Get(this.LinkedService.DescriptionLocaKey);
        }

        private void RefreshValues()
        {
            if (this.LinkedService == null) return;
            // For example, a completion of 0.456 becomes 46.
            this.serviceCompletion = Mathf.RoundToInt(this.LinkedService.GetCompletion() * 100f);
        }

        private void RefreshTextAndMove()
        {
            if (this.DirectedFollowElement.CurrentFollowDatas != null)
                this.Refresh();
        }
    }
}
