using Kingdom.Run.Timing;
using Kingdom.Run.Villager.Citizen.Need;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
    /// <summary>
    /// Abstract class that handles trait display.
    /// <br></br><br></br>
    /// Implemented classes must explicitly override Refresh
    /// </summary>
    public abstract class TraitDisplay: MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// The trait that will be displayed
        /// </summary>
        public Trait LinkedTrait
        {
            get;
            private set;
        }
        
        /// <summary>
        /// The need that will be displayed
        /// </summary>
        public QuantifiedNeed LinkedNeed
        {
            get;
            private set;
        }

        #endregion
        #region Methods
        /// <summary>
        /// Used to change the displayed need
        /// </summary>
        /// <param name="newNeed"></param>
        public virtual void ChangeNeed(QuantifiedNeed newNeed)
        {
            // Equality guard so re-assigning the same need is a no-op; subclasses rely on this to
            // avoid double subscriptions.
            if(newNeed == LinkedNeed) return;
            LinkedNeed = newNeed;
        }

        /// <summary>
        /// Used to change the displayed trait
        /// </summary>
        /// <param name="newTrait"></param>
        public virtual void ChangeTrait(Trait newTrait)
        {
            // Equality guard so re-assigning the same trait is a no-op; overrides repeat this
            // check before touching event subscriptions.
            if(newTrait == LinkedTrait) return;
            LinkedTrait = newTrait;
        }
        
        /// <summary>
        /// Used to refresh trait display.
        /// </summary>
        public abstract void Refresh();
        
        /// <summary>
        /// Handle destroy
        /// </summary>
        protected virtual void OnDestroy()
        {
        }
        
        #endregion
    }

}
