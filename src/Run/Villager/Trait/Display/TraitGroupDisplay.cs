using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager.Citizen.Need;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Trait.Display
{
    /// <summary>
    /// Handle parent display of trait.
    /// </summary>
    public class TraitGroupDisplay: TraitDisplay
    {
        #region Fields
        /// <summary>
        /// Reference to all TraitDisplay linked to that TraitGroupDisplay
        /// </summary>
        [SerializeField]
        private TraitDisplay[] traitDisplays;

        /// <summary>
        /// Reference toward BackgroundImage
        /// </summary>
        [SerializeField]
        private Image backgroundImage;

        /// <summary>
        /// Reference to the TooltipDisplayer used when hovering a trait
        /// </summary>
        [SerializeField]
        private TPGenericTooltipDisplayer traitTooltipDisplayer;

        #endregion
        #region Methods
        /// <summary>
        /// Change need for all TraitDisplay
        /// </summary>
        /// <param name="newNeed"></param>
        public override void ChangeNeed(QuantifiedNeed newNeed)
        {
            // Children are only pushed the need when it actually changes.
            if(newNeed == LinkedNeed) return;
                
            base.ChangeNeed(newNeed);

            // A group with no child displays still records the need through the base call.
            if(traitDisplays == null) return;
            for(var i = 0; i < traitDisplays.Length; ++i)
            {
                traitDisplays[i].ChangeNeed(newNeed);
            }
        }

        /// <summary>
        /// Change trait for all TraitDisplay
        /// </summary>
        /// <param name="newTrait"></param>
        public override void ChangeTrait(Trait newTrait)
        {
            if(newTrait == LinkedTrait) return;
                
            base.ChangeTrait(newTrait);

            // The tooltip is only re-bound when there is a trait; clearing the trait leaves the
            // previous client on the displayer.
            if (LinkedTrait != null && traitTooltipDisplayer != null)
            {
                // The trait is cast to ITooltipClient, so any Trait passed here must implement
                // that interface or the cast throws.
                traitTooltipDisplayer.SetTooltipClient((ITooltipClient)LinkedTrait, true);
                traitTooltipDisplayer.enabled = LinkedTrait != null;
            }

            if(traitDisplays != null)
            {
                for(var i = 0; i < traitDisplays.Length; ++i)
                {
                    traitDisplays[i].ChangeTrait(newTrait);
                }
                
                // Visibility follows the trait only when child displays are assigned; without them
                // the object keeps its current active state.
                gameObject.SetActive(newTrait != null);
            }
            RefreshLevel();
        }
        
        /// <summary>
        /// Used to refresh trait display.
        /// </summary>
        public override void Refresh()
        {
            if(traitDisplays != null)
                for (var i = 0; i < traitDisplays.Length; ++i)
                {
                    traitDisplays[i].Refresh();
                }
            
            RefreshLevel();
        }
        
        /// <summary>
        /// Refresh trait background
        /// </summary>
        public void RefreshLevel()
        {
            // Only Identity traits change the background. Level 1 maps to index 0, and levels past
            // the array end are clamped to the last sprite, so level 5 with 3 sprites uses index
            // 2. A level of 0 or less gives a negative index.
            if(LinkedTrait != null && LinkedTrait.GetCategory() == Trait.EnumCategory.Identity)
                backgroundImage.sprite = TPSingleton<SettingsLinker>.Instance.TraitsSettings.BackgroundIdentityLevelSprites[
                    Mathf.Min(LinkedTrait.Level - 1, TPSingleton<SettingsLinker>.Instance.TraitsSettings.BackgroundIdentityLevelSprites.Length - 1)];
        }
        
        /// <summary>
        /// Hide the component
        /// </summary>
        public void Hide()
        {
            // Checks activeSelf first so repeated calls do not toggle activation needlessly.
            if(gameObject.activeSelf)
                gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Shows the component
        /// </summary>
        public void Show()
        {
            if(!gameObject.activeSelf)
                gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Handle destroy
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        
        #endregion
    }

}
