/*
 * Owns the popup's trading slots and shows and hides them together. It refreshes each slot from
 * the matching entry of the trading info, along with the merchant panel. It refreshes again on
 * trade availability changes while displayed. Shortly after each Show, it changes the merchant's
 * bark once.
 */
namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    using Framework;
    using Framework.UI;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Resource.Display;
    using Kingdom.Run.Tutorial;
    using Kingdom.Run.Town;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using TMPro;
    using TPLib;
	using Kingdom.Application.Generic;
	using ResourceDisplays = Kingdom.Run.Resource.Display.ResourceDisplays;

    public class NeighbourhoodPopupTradingSpaceHolder : MonoBehaviour
    {
        [SerializeField]
        private NeighbourhoodPopupTradingSpace[] tradingSpace = null;

        [SerializeField]
        private float waitRefreshDelay = 0.01f;

        public NeighbourhoodPopupTradingSpace[] TradingSpace => this.tradingSpace;

        private ResourceDisplays.ResourceGroupDisplay resourceAmount = null;
        private ResourceCost resourceCost = null;
        private bool displayed = false;
        private Coroutine waitRefeshLockCoroutine = null;
        /// <summary>
        /// Time since the last Show, compared against waitRefreshDelay in Update.
        /// </summary>
        private float refreshDelay = 0f;


        public void Hide()
        {
            this.displayed = false;
            for (int i = 0; i < this.TradingSpace.Length; i++)
            {
                this.TradingSpace[i].Hide();
            }
        }

        public void Show()
        {
            // Repeated Show calls are ignored until Hide, so the slots are not refreshed twice and
            // the bark timer is not restarted.
            if (this.displayed)
                return;

            this.displayed = true;
            for (int i = 0; i < this.TradingSpace.Length; i++)
            {
                this.TradingSpace[i].Show();
            }

            this.Refresh();

            // Reset after Refresh, starting the bark countdown from this Show.
            this.refreshDelay = 0;
        }

        public void Update()
        {
            if (!this.displayed)
            {
                return;
            }

            // Counts up once per Show: when it first reaches waitRefreshDelay the bark changes,
            // and since the counter then stays at or above the delay, no further change happens
            // until the next Show.
            if (this.refreshDelay < this.waitRefreshDelay)
            {
                this.refreshDelay += Time.deltaTime;
                if (this.refreshDelay >= this.waitRefreshDelay)
                {
                    TPSingleton<UILinker>.Instance.NeighbourhoodPopup.Page2.MerchantPanel.ChangeText();
                }
            }
        }

        public void Refresh()
        {
            if (!this.displayed)
                return;

            for (int i = 0; i < this.TradingSpace.Length; i++)
            {
                // Slot i reads trading info entry i, so the info array must have at least as many
                // entries as there are slots.
                this.TradingSpace[i].Refresh(TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSpaceInfo[i]);
            }

            TPSingleton<UILinker>.Instance.NeighbourhoodPopup.Page2.MerchantPanel.Refresh();
        }

        protected void Start()
        {
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnTradeAvailableChanged += Refresh;
        }

        protected void OnDestroy()
        {
            if (TPSingleton<NeighbourhoodManager>.Exist())
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnTradeAvailableChanged -= Refresh;
            }
        }
    }
}
