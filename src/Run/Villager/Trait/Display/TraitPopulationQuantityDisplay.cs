using Kingdom.Run.Timing;
using Kingdom.Run.Villager.Citizen.Need;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
    /// <summary>
    /// Handle display of the number of villagers with that trait
    /// </summary>
    public class TraitPopulationQuantityDisplay : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// The trait that is handled
        /// </summary>
        public Trait Trait
        {
            get;
            private set;
        }
        
        /// <summary>
        /// The amount of population holding that trait
        /// </summary>
        public int Amount
        {
            get;
            private set;
        }

        #endregion
        #region Fields

        /// <summary>
        /// Reference to text that displays the amount
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI amountText;

        /// <summary>
        /// Reference to trait's icon
        /// </summary>
        [SerializeField]
        private TraitIconDisplay traitIconDisplay;

        #endregion
        #region Methods
        
        /// <summary>
        /// Change Trait
        /// </summary>
        /// <param name="trait"></param>
        public void ChangeTrait(Trait trait)
        {
            // Forwards the trait to the icon only on change; the icon is not refreshed until
            // Refresh.
            if(trait == Trait) return;

            Trait = trait;
            traitIconDisplay.ChangeTrait(Trait);
        }

        /// <summary>
        /// Change Amount
        /// </summary>
        public void ChangeAmount(int quantity)
        {
            // Only stores the count; the text is not updated until Refresh.
            Amount = quantity;
        }
        
        /// <summary>
        /// Refresh the display
        /// </summary>
        public void Refresh()
        {
            // Writes both the count and the icon, so call it after ChangeTrait and ChangeAmount.
            amountText.text = Amount.ToString();
            traitIconDisplay.Refresh();
        }
        
        #endregion
    }
}
