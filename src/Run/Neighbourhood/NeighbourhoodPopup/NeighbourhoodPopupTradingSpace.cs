/*
 * Displays one trading slot of the trading popup. It always shows the holder for the slot's
 * status. While trading is open, it also shows the resource asked, the resource given and a deal
 * button priced at the asked cost. Paying plays a roll-up animation over the slot and passes the
 * payment to the slot's trading info.
 */
namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
	using Kingdom.Run.Resource;
	using Kingdom.Run.Resource.Display;
	using Kingdom.Run.Tutorial;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using TPLib;
	using UnityEngine.EventSystems;
	using TPLib.UI.Tooltips;

	public class NeighbourhoodPopupTradingSpace : MonoBehaviour
	{
		[SerializeField] private DataSpriteDictionary resourceSprites = null;

		[SerializeField] private TPGenericTooltipDisplayer[] tooltipDisplayers = null;

		[SerializeField] private ButtonCostDisplay dealButton = null;
		[SerializeField] private GameObject availableHolder = null;
		[SerializeField] private GameObject waitingHolder = null;
		[SerializeField] private GameObject lockedHolder = null;
		[SerializeField] private ResourceCostIconDisplay resourceAskedDisplay = null;
		[SerializeField] private Image resourceGivenIcon = null;
		[SerializeField] private TextMeshProUGUI resourceGivenText = null;
		[SerializeField] private Animator animatorRollUp = null;

		[SerializeField] private EnumStatus status = EnumStatus.LockedTrader;
		[SerializeField] private NeighbourTradingResourceTooltipClient[] tooltipResource = null;

		private ResourceCost resourceAsked;
		private ResourceAmount resourceGiven;
		private TradingSpaceInfo tradingSpaceInfo;

		/// <summary>
		/// Set while the roll-up animation runs and cleared by FinishedRollUpAnimation.
		/// </summary>
		private bool isPlayingAnimation;

		public enum EnumStatus
		{
			Available,
			WaitingForMerchant,
			LockedTrader
		}

		public ResourceCost ResourceAsked => this.resourceAsked;

		public ResourceAmount ResourceGiven => this.resourceGiven;

		public void Refresh(TradingSpaceInfo tradingSpaceInfo)
		{
			// Status and holders are updated before the early return, so the locked and waiting
			// states show even while trading is closed.
			this.status = (EnumStatus)tradingSpaceInfo.Status;

			this.RefreshDisplay();

			// not active
			if (!TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.IsTradingAvailable)
			{
				return;
			}

			// The slot's info and resources are stored only while trading is open; Pay relies on
			// the info stored here.
			this.tradingSpaceInfo = tradingSpaceInfo;
			this.resourceAsked = tradingSpaceInfo.ResourceAsked;
			this.resourceGiven = tradingSpaceInfo.ResourceGiven;

			var resourceCost = new ResourceCost(this.resourceAsked.Resource, this.resourceAsked.Amount, false);
			this.resourceAskedDisplay.ChangeCost(resourceCost);
			this.resourceAskedDisplay.Refresh();

			this.resourceGivenIcon.sprite = this.resourceSprites.GetSpriteById(this.resourceGiven.Resource.Id);
			this.resourceGivenText.text = string.Empty + this.resourceGiven.Amount;

			// The roll-up overlay is hidden only when the slot is available; in other states it is
			// left as it is.
			if (this.status == EnumStatus.Available)
			{
				this.animatorRollUp.gameObject.SetActive(false);
			}

			this.dealButton.ChangeCost(new ResourceCost(this.resourceAsked.Resource, this.resourceAsked.Amount, false));
			// The deal button refresh is deferred by 0.01 seconds through Invoke rather than done
			// at once.
			this.Invoke(nameof(this.DelayRefresh), 0.01f);

			this.RefreshResourcesTooltip();
		}

		public void Pay()
		{
			this.LaunchRollUpAnimation();
			this.tradingSpaceInfo.Pay();
			this.HideTooltips();
		}

		public void Hide()
		{
			this.availableHolder.SetActive(false);
			this.waitingHolder.SetActive(false);
			this.lockedHolder.SetActive(false);

			this.HideTooltips();
		}

		/// <summary>
		/// Turns on all three holders; a following Refresh leaves only the one matching the status.
		/// </summary>
		public void Show()
		{
			this.availableHolder.SetActive(true);
			this.waitingHolder.SetActive(true);
			this.lockedHolder.SetActive(true);
		}

		public void FinishedRollUpAnimation()
		{
			this.isPlayingAnimation = false;
			this.animatorRollUp.gameObject.SetActive(false);
		}

		private void LaunchRollUpAnimation()
		{
			this.isPlayingAnimation = true;
			this.animatorRollUp.gameObject.SetActive(true);
		}

		private void RefreshDisplay()
		{
			this.availableHolder.SetActive(this.status == EnumStatus.Available);
			this.waitingHolder.SetActive(this.status == EnumStatus.WaitingForMerchant);
			this.lockedHolder.SetActive(this.status == EnumStatus.LockedTrader);
		}

		private void RefreshResourcesTooltip()
		{
			// Expects at least two entries in tooltipResource.
			this.tooltipResource[0].Refresh();
			this.tooltipResource[1].Refresh();
		}

		private void HideTooltips()
		{
			if (this.tooltipDisplayers == null)
			{
				return;
			}

			foreach (var tooltipDisplayer in this.tooltipDisplayers)
			{
				// Sends a pointer exit with no event data to each displayer to close any open
				// tooltip; null entries are skipped.
				tooltipDisplayer?.OnPointerExit(null);
			}
		}

		private void DelayRefresh()
		{
			this.dealButton.Refresh();
		}

	}
}
