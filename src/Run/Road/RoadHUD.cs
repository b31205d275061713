/*
 * Drives the road screen HUD: lot navigation buttons, the return-to-town button, and resource bars
 * for the next house cost. It hooks SceneLoader's road-loaded event in Start and refreshes when a
 * house is bought or a lot is unlocked. It follows the road camera's focused lot only while shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using TPLib;
using TPLib.Log;
using Framework;
using Kingdom.Run.Town;
using Kingdom.Application.Input;

namespace Kingdom.Run.Road
{
	public class RoadHUD : HUD
	{
		public void OnNextHouseLotClick()
		{
			if(TPSingleton<RoadView>.Exist())
				TPSingleton<RoadView>.Instance.RoadCamera.MoveToNextHouseLot();
		}

		public void OnPreviousHouseLotClick()
		{
			if (TPSingleton<RoadView>.Exist())
				TPSingleton<RoadView>.Instance.RoadCamera.MoveToPreviousHouseLot();
		}

		public void OnTownButtonClick()
		{
			TPSingleton<SceneLoader>.Instance.LoadTownView();
		}

		/// <summary>
		/// The camera focus handler is added when shown and removed when hidden, so it stays hooked
		/// only while the HUD is visible.
		/// </summary>
		protected override void Display(bool show)
		{
			base.Display(show);

			if (show)
			{
				RefreshResourcesBars();
				RefreshNavigationButtons();

				if (builderCanvas != null)
					builderCanvas.enabled = TPSingleton<TownManager>.Instance.BuildingOwner.Builder.IsBuilt;

				TPSingleton<RoadView>.Instance.RoadCamera.OnFocusedLotChanged += RefreshNavigationButtons;
			}
			else
			{
				TPSingleton<RoadView>.Instance.RoadCamera.OnFocusedLotChanged -= RefreshNavigationButtons;
			}
		}

		private void RefreshNavigationButtons()
		{
			if (!TPSingleton<RoadView>.Exist())
				return;

			nextHouseLotButton.interactable = TPSingleton<RoadView>.Instance.RoadCamera.CanMoveToNextHouseLot;
			previousHouseLotButton.interactable = TPSingleton<RoadView>.Instance.RoadCamera.CanMoveToPreviousHouseLot;
		}

		void Start()
		{
			TPSingleton<SceneLoader>.Instance.OnRoadLoaded += Display;
			TPSingleton<TownManager>.Instance.Road.OnNewHouseBought += RefreshResourcesBars;
			TPSingleton<TownManager>.Instance.Road.OnNewHouseLotUnlocked += RefreshNavigationButtons;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (TPSingleton<SceneLoader>.Exist())
			{
				TPSingleton<SceneLoader>.Instance.OnRoadLoaded -= Display;

				// The camera handler is removed only while the road view is active, matching the
				// fact that Display added it only when shown.
				if (TPSingleton<RoadView>.Exist() && TPSingleton<SceneLoader>.Instance.IsRoadViewActive())
					TPSingleton<RoadView>.Instance.RoadCamera.OnFocusedLotChanged -= RefreshNavigationButtons;
			}

			if (!TPSingleton<TownManager>.Exist())
				return;

			TPSingleton<TownManager>.Instance.Road.OnNewHouseBought -= RefreshResourcesBars;
			TPSingleton<TownManager>.Instance.Road.OnNewHouseLotUnlocked -= RefreshNavigationButtons;
		}

		private void RefreshResourcesBars()
		{
			// Nothing is refreshed when there is no manager or no cost list to show.
			if (!TPSingleton<TownManager>.Exist() || TPSingleton<TownManager>.Instance.Road.NewHouseCosts?.Costs == null)
				return;

			List<Resource.Resource> resources = new List<Resource.Resource>();
			foreach (ResourceCost cost in TPSingleton<TownManager>.Instance?.Road.NewHouseCosts?.Costs)
			{
				// Each cost is mapped to the player's own resource with the same id, so the bars
				// show the stock of each resource the next house needs.
				resources.Add(TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(cost.Resource.Id));
			}

			resourcesMultipleBarsDisplay.ChangeLinkedResources(resources.ToArray());
		}

		[SerializeField]
		private ResourcesMultipleBarsDisplay resourcesMultipleBarsDisplay;

		[SerializeField]
		private Button previousHouseLotButton;

		[SerializeField]
		private Button nextHouseLotButton;

		[SerializeField]
		private Canvas builderCanvas;
	}
}
