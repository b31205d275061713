/*
 * Cost button for buying a new house on the road. It is interactable only while the road says a
 * house can be bought, and a click buys only in that case. After each purchase the displayed cost
 * is refreshed.
 */
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Town;
using TPLib;

namespace Kingdom.Run.House.Display
{
	public class HouseButtonCostDisplay : ButtonCostDisplay
	{
		protected override bool IsInteractable => TPSingleton<TownManager>.Instance.Road.CanBuyNewHouse();

		public void OnBuyHouseClick()
		{
			if (IsInteractable)
			{
				TPSingleton<TownManager>.Instance.Road.BuyNewHouse(false);
			}
		}

		protected override void Start()
		{
			base.Start();
			// Unsubscribed in OnDestroy only if the TownManager still exists.
			TPSingleton<TownManager>.Instance.Road.OnNewHouseBought += RefreshCosts;
			RefreshCosts();
		}

		private void OnDestroy()
		{
			if (TPSingleton<TownManager>.Exist())
			{
				TPSingleton<TownManager>.Instance.Road.OnNewHouseBought -= RefreshCosts;
			}
		}

		private void RefreshCosts()
		{
			// Only the first cost entry is shown, so the cost list must hold at least one entry.
			ChangeCost(TPSingleton<TownManager>.Instance.Road.NewHouseCosts.Costs[0]);
			Refresh();
		}
	}
}
