using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Trait.Display
{
    /// <summary>
    /// Handle trait gauge display
    /// </summary>
    public class TraitGaugeDisplay: TraitDisplay
    {
        #region Fields
        
        /// <summary>
        /// Reference toward trait's gauge.
        /// </summary>
        [SerializeField]
        private Image traitGauge;

        #endregion
        #region Methods
        
        /// <summary>
        /// Used to change the displayed trait
        /// </summary>
        /// <param name="newTrait"></param>
        public override void ChangeTrait(Trait newTrait)
        {
            // Checked before the base call so the unsubscribe/subscribe pair below never runs for
            // an unchanged trait, which would otherwise leave a duplicate handler.
            if(newTrait == LinkedTrait) return;
            
            // Unsubscribe from the old trait first so a previously shown trait no longer drives
            // this gauge.
            if (LinkedTrait != null)
                LinkedTrait.OnRemainingDaysChanged -= RefreshGauge;
            
            if(newTrait != null)
                newTrait.OnRemainingDaysChanged += RefreshGauge;
            
            // The base call runs last; LinkedTrait must still be the old trait for the unsubscribe
            // above.
            base.ChangeTrait(newTrait);
        }
        
        /// <summary>
        /// Used to refresh trait display.
        /// </summary>
        public override void Refresh()
        {
            if(LinkedTrait == null) return;
            if (traitGauge != null)
                RefreshGauge();
        }
        
        /// <summary>
        /// Handle destroy
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // Drops the handler so the trait's event does not keep calling into a destroyed image.
            if (LinkedTrait != null)
                LinkedTrait.OnRemainingDaysChanged -= RefreshGauge;
        }
        
        /// <summary>
        /// Refresh trait's gauge
        /// </summary>
        private void RefreshGauge()
        {
            if(LinkedTrait == null || traitGauge == null) return;
            // Permanent traits show a full gauge. Otherwise, for example, 3 remaining of 10 days
            // gives 0.3. A DaysDuration of 0 on a non-permanent trait would divide by zero.
            traitGauge.fillAmount = LinkedTrait.Permanent ? 1f : (float)LinkedTrait.RemainingDays / LinkedTrait.DaysDuration;
        }
        
        #endregion
    }
}
