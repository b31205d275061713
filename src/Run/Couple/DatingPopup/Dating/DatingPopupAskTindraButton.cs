/*
 * A paid button that reveals the topic cards of a linked cards panel. It derives from
 * ButtonCostDisplay, which holds the resource cost, while the panel holds the revealed state. The
 * panel owner must set both the cost and the panel before calling Refresh, or Refresh returns
 * early. A successful click reveals the cards, pays the cost and raises OnResourceChanged with the
 * negative amount. RefreshState then picks the lock, text colour, background sprite and price
 * visibility from two things: whether the button is interactable and whether the cards are already
 * revealed.
 */
using System;
using Framework;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using TMPro;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.DatingPopup.Dating
{
    public class DatingPopupAskTindraButton : ButtonCostDisplay, IChangeResourceDisplay
    {
        
        #region public events and actions
        /// <summary>
        /// Raised after a successful click with one entry holding the spent amount as a negative
        /// value.
        /// </summary>
        public event Action<ResourceAmount[]> OnResourceChanged;
        #endregion

        #region public properties
        public DatingPopupTopicsCardsPanel LinkedTopicsCardsPanel { get; private set; }
        #endregion
        
        #region private attributes

        [SerializeField] private DataColor buttonEnabledTextColor;
        [SerializeField] private DataColor buttonDisabledTextColor;
        
        [SerializeField] private Sprite buttonEnabledButtonSprite;
        [SerializeField] private Sprite cardsAlreadyRevealedButtonSprite;
        [SerializeField] private Sprite notEnoughResourceButtonSprite;
        
        [SerializeField] private Image lockImg;
        [SerializeField] private Image buttonBackgroundImg;
        
        [SerializeField] private TextMeshProUGUI buttonText;
        
        [SerializeField] private CanvasGroup priceCanvasGroup;

        #endregion
        
        #region protected methods
        /// <summary>
        /// Adds a missing cards panel to the base emptiness check, so Refresh never reads a null
        /// panel.
        /// </summary>
        protected override bool IsNullOrEmpty() 
        {
            return base.IsNullOrEmpty() || LinkedTopicsCardsPanel == null;
        }
        #endregion
        
        #region public methods
        public void ChangeTopicsCardsPanel(DatingPopupTopicsCardsPanel newTopicsCardsPanel)
        {
            LinkedTopicsCardsPanel = newTopicsCardsPanel;
        }
        
        /// <summary>
        /// All three conditions must hold: the cost is payable, a panel is linked and its cards are
        /// still hidden. The cards are revealed before payment, and the event carries the negated
        /// cost, so a cost of 3 is reported as -3.
        /// </summary>
        public void OnAskTindraButtonClick()
        {
            if (ResourceCost.IsPayable() && LinkedTopicsCardsPanel != null && !LinkedTopicsCardsPanel.HaveCardsBeenRevealed)
            {
                LinkedTopicsCardsPanel.RevealCards();
                ResourceCost.Pay();
                OnResourceChanged.Invoke(new[]
                {
                    new ResourceAmount(ResourceCost.Resource, -ResourceCost.Amount)
                });
            }
        }

        public override void Refresh()
        {
            if (IsNullOrEmpty()) return;
            base.Refresh();
            // CanRefresh is decided by the base Refresh just called, so it is checked only after
            // that call.
            if (!CanRefresh) return;
            // Example: with enough resource but cards already revealed, the button turns
            // non-interactable.
            CostButton.interactable = ResourceCost.IsPayable() && !LinkedTopicsCardsPanel.HaveCardsBeenRevealed;
            RefreshState();
        }

        protected void RefreshState()
        {
            var haveCardsBeenRevealed = LinkedTopicsCardsPanel.HaveCardsBeenRevealed;
            lockImg.enabled = haveCardsBeenRevealed;
            buttonText.enabled = !haveCardsBeenRevealed;
            // The text colour follows interactability alone, so revealed cards and a missing
            // resource both give the disabled colour.
            buttonText.color = CostButton.interactable ? buttonEnabledTextColor._Color : buttonDisabledTextColor._Color;

            // When disabled, the sprite tells the two reasons apart: revealed cards, or the cost
            // cannot be paid.
            if (!CostButton.interactable)
            {
                if (haveCardsBeenRevealed)
                {
                    buttonBackgroundImg.sprite = cardsAlreadyRevealedButtonSprite;
                }
                else
                {
                    buttonBackgroundImg.sprite = notEnoughResourceButtonSprite;
                }
            }
            else if (buttonBackgroundImg.sprite == cardsAlreadyRevealedButtonSprite || buttonBackgroundImg.sprite == notEnoughResourceButtonSprite)
            {
                buttonBackgroundImg.sprite = buttonEnabledButtonSprite;
            }
            // The price stays hidden once the cards are revealed, since nothing more can be
            // bought.
            priceCanvasGroup.alpha = haveCardsBeenRevealed ? 0f : 1f;
        }
        #endregion
    }
}
