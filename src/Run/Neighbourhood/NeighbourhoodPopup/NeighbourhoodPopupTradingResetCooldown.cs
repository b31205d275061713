/*
 * A button that lets the player pay a heart cost and a vegetable cost, both taken from the trading
 * settings, to end the trading cooldown early. The costs are cached in Start. The button is
 * enabled only when both are payable and trading is not already available. It re-evaluates when
 * trade availability changes and, while shown, when either resource amount changes. A Lama icon
 * animation draws attention to the button when it can be used.
 */
namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    using Framework;
    using Framework.UI;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Resource.Display;
    using Kingdom.Run.Town;
    using Kingdom.Run.Tutorial;
    using UnityEngine;
    using TMPro;
    using TPLib;

    public class NeighbourhoodPopupTradingResetCooldown : MonoBehaviour
    {
        /// <summary>
        /// Cached in Start from the trading settings and used for the payability check and the
        /// payment.
        /// </summary>
        ResourceCost costHeart, costVegetable;
        ResourceCost[] resourceCostArray;

        [SerializeField] ResourceCostsGroupDisplay costsGroupDisplay = null;
        [SerializeField] BetterButton button = null;

        [SerializeField] private Animator iconAnimator = null;

        public void Start()
        {
            this.costHeart = TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.CallingCostHeart;
            this.costVegetable = TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.CallingCostVegetable;

            TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnTradeAvailableChanged += Refresh;

            // The icon starts hidden; ShowLama turns it on.
            this.iconAnimator.gameObject.SetActive(false);

            this.Refresh();
        }

        public void OnButtonClick()
        {
            // Nothing is paid unless both costs can be paid, so one resource is never spent alone.
            if (costHeart.IsPayable() && costVegetable.IsPayable())
            {
                costHeart.Pay();
                costVegetable.Pay();
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.ForceResetCooldown();
                // Records how many times the call was used.
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.NbTradingCallUsed++;
                this.Refresh();

                this.HideLama();
            }
        }

        public void Refresh()
        {
            // Display copies are rebuilt from the settings on every refresh, so the shown amounts
            // follow the current settings.
            this.resourceCostArray = new ResourceCost[2]
            {
                 new ResourceCost(TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.CallingCostHeart.Resource, TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.CallingCostHeart.Amount, false),
                 new ResourceCost(TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.CallingCostVegetable.Resource, TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.CallingCostVegetable.Amount, false),
            };

            this.costsGroupDisplay.ChangeCosts(new ResourceCosts(this.resourceCostArray, false));
            this.costsGroupDisplay.Refresh();

            // If Start has not cached usable costs, the display is updated but the button state is
            // left unchanged.
            if (this.costHeart == null || this.costHeart.Resource == null || this.costVegetable == null || this.costVegetable.Resource == null)
            {
                return;
            }

            this.button.Interactable = costHeart.IsPayable() && costVegetable.IsPayable() && !TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.IsTradingAvailable;
        }

        public void Show()
        {
            if (this.costHeart == null || this.costVegetable == null || TPSingleton<TownManager>.Instance == null)
            {
                return;
            }

            // Listens to both resources so the button reacts to the player's amounts while the
            // panel is shown; Hide removes the same handlers.
            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.costHeart.Resource.Id).OnResourceChanged += this.Refresh;
            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.costVegetable.Resource.Id).OnResourceChanged += this.Refresh;

            this.Refresh();
        }

        public void Hide()
        {
            if (this.costHeart == null || this.costVegetable == null || TPSingleton<TownManager>.Instance == null)
            {
                return;
            }

            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.costHeart.Resource.Id).OnResourceChanged -= this.Refresh;
            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.costVegetable.Resource.Id).OnResourceChanged -= this.Refresh;

        }

        public void ShowLama()
        {
            // The icon appears only while the button is usable.
            if (!this.button.Interactable)
            {
                return;
            }

            this.iconAnimator.gameObject.SetActive(true);
            this.iconAnimator.Play("Animation LamaAttractShow");
        }

        public void HideLama()
        {
            // Plays the hide animation only if the icon was turned on; the object itself stays
            // active here.
            if (!this.iconAnimator.gameObject.activeSelf)
            {
                return;
            }
            this.iconAnimator.Play("Animation LamaAttractHide");
        }

        protected void OnDestroy()
        {
            if (TPSingleton<NeighbourhoodManager>.Exist())
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnTradeAvailableChanged -= Refresh;
            }

            // Also removes the resource handlers in case Hide was not called before destruction.
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.costHeart.Resource.Id).OnResourceChanged -= this.Refresh;
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.costVegetable.Resource.Id).OnResourceChanged -= this.Refresh;
            }
        }
    }
}
