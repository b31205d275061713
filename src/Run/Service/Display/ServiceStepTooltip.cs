/*
 * Fills the tooltip for one step of a service: the step's effect descriptions, one per line, and,
 * when the first effect adds a random trait, that trait's icon, name and description. SetContent
 * stores the service and step index and snapshots the step keys. RefreshText then maps the index
 * to a key through that snapshot.
 */
namespace Kingdom.Run.Service.Display
{
    using DG.Tweening;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using TPLib;
    using TPLib.Localization;
    using TPLib.UI;
    using Kingdom.Run.Service.ServiceEffect;
    using Kingdom.Run.Villager.Trait.Display;

    public class ServiceStepTooltip : TooltipBase
    {
        public Service LinkedService { get; private set; }
        public int LinkedServiceStepIndex { get; private set; } = 0;

        #region #FIELDS_SECTION ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        [Header("FX")]
        [SerializeField] private TextMeshProUGUI effectDescriptionText = null;
        
        [Header("Trait Display")]
        [SerializeField] private TraitIconDisplay traitIconDisplay = null;
        [SerializeField] private TraitNameDisplay traitNameDisplay = null;
        [SerializeField] private TraitDescriptionDisplay traitDescriptionDisplay = null;

        /// <summary>
        /// A copy of ServiceSteps.Keys taken in SetContent. LinkedServiceStepIndex is a position in
        /// this list, not a key.
        /// </summary>
        private List<int> serviceStepKeys;
        #endregion
        public void SetContent(Service newService, int newServiceStepIndex)
        {
            // The same service and index keep the existing key snapshot.
            if (newService == this.LinkedService && newServiceStepIndex == this.LinkedServiceStepIndex) return;
            this.LinkedService = newService;
            this.LinkedServiceStepIndex = newServiceStepIndex;
            // A null service leaves the old key list in place, and RefreshText returns early on
            // the null service.
            if (this.LinkedService != null && this.LinkedService.ServiceSteps != null)
                this.serviceStepKeys = new List<int>(this.LinkedService.ServiceSteps.Keys);
        }

        protected override void Awake()
        {
            base.Awake();
            // Re-renders the text whenever the language changes; OnDestroy removes this handler.
            Localizer.onLocalize += this.RefreshText;
        }

        protected override bool CanBeDisplayed()
        {
            return this.LinkedService != null;
        }

        protected override void RefreshContent()
        {
            this.RefreshText();
        }

        private void OnDestroy()
        {
            Localizer.onLocalize -= this.RefreshText;
            if (this.LinkedService != null) this.LinkedService.OnValueChanged -= this.Refresh;
        }
        private void RefreshText()
        {
            // Requires at least index + 1 keys, so every step, the last included, fills the text.
            if (this.LinkedService == null || this.serviceStepKeys == null || this.serviceStepKeys.Count <= LinkedServiceStepIndex) return;
            string effectsDescription = string.Empty;

            // A null step at that key leaves the description empty, which hides the text.
            if (this.LinkedService.ServiceSteps[this.serviceStepKeys[this.LinkedServiceStepIndex]] != null)
            {
                var serviceEffects = this.LinkedService.ServiceSteps[this.serviceStepKeys[this.LinkedServiceStepIndex]].ServiceEffects;
                if (serviceEffects != null)
                {
                    // Only the first effect is checked. Otherwise the trait displays keep whatever
                    // trait they last showed.
                    if (serviceEffects.Length > 0 && serviceEffects[0] is RandomAddTraitServiceEffect randomEffect)
                    {
                        this.traitIconDisplay.ChangeTrait(randomEffect.TraitToAdd);
                        this.traitIconDisplay.Refresh();

                        this.traitNameDisplay.ChangeTrait(randomEffect.TraitToAdd);
                        this.traitNameDisplay.Refresh();

                        this.traitDescriptionDisplay.ChangeTrait(randomEffect.TraitToAdd);
                        this.traitDescriptionDisplay.Refresh();
                    }
                    
                    // Every effect after the first is preceded by a newline, so effects A, B and C
                    // become three lines.
                    Array.ForEach(serviceEffects, (effect) => { effectsDescription += ((Array.IndexOf(serviceEffects, effect) > 0 ? "\n" : string.Empty) + effect.DescriptionLoca); });
                }
            }

            // The text object is hidden when the step has no effect descriptions.
            this.effectDescriptionText.gameObject.SetActive(effectsDescription != string.Empty);
            this.effectDescriptionText.text = effectsDescription;
        }
    }
}
