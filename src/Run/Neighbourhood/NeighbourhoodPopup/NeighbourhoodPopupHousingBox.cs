/*
 * Housing summary box that shows three localized counts from the town manager: houses on the road,
 * houses that are not empty, and living villagers without a home. Each count is recomputed from
 * scratch when its source changes. Start subscribes the refresh methods to road, villager-list,
 * house and family events. RefreshText, the base class's text hook, re-runs all three, and
 * OnDestroy removes the same handlers.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Family;
using Kingdom.Run.House;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
	public class NeighbourhoodPopupHousingBox : DynamicLocalizedMonoBehaviour
	{
		[SerializeField] private TMPro.TextMeshProUGUI houseBuiltText;
		[SerializeField] private TMPro.TextMeshProUGUI houseFilledText;
		[SerializeField] private TMPro.TextMeshProUGUI homelessText;

		public void Refresh()
		{
			RefreshHouseBuilt();
			RefreshHouseFilled();
			RefreshHomeless();
		}

		protected void RefreshHomeless()
		{
			var homelessNumber = 0;
			for (var i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
			{
				// A villager counts as homeless when it has no family or its family's Liveable is
				// null; the ?. covers a missing family.
				if (TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Family?.Liveable == null)
				{
					homelessNumber++;
				}
			}
			this.homelessText.text = Localizer.Format("NeighbourhoodPopup_Housing_Homeless", homelessNumber);
		}

		protected void RefreshHouseBuilt()
		{
			this.houseBuiltText.text = Localizer.Format("NeighbourhoodPopup_Housing_HouseBuilt", TPSingleton<TownManager>.Instance.Road.Houses.Count);
		}

		protected void RefreshHouseFilled()
		{
			var houseFilled = 0;
			for (var i = 0; i < TPSingleton<TownManager>.Instance.Road.Houses.Count; i++)
			{
				if (!TPSingleton<TownManager>.Instance.Road.Houses[i].IsEmpty)
				{
					houseFilled++;
				}
			}
			this.houseFilledText.text = Localizer.Format("NeighbourhoodPopup_Housing_HouseFilled", houseFilled);
		}

		protected override void RefreshText()
		{
			this.Refresh();
		}

		private void Start()
		{
			TPSingleton<TownManager>.Instance.Road.OnNewHouseBought += RefreshHouseBuilt;
			TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged +=  RefreshHomeless;

			// House and Family events are static, so these subscriptions outlive this object
			// unless they are removed in OnDestroy.
			Kingdom.Run.House.House.OnHouseChanged += RefreshHomeless;
			Kingdom.Run.House.House.OnHouseChanged += RefreshHouseFilled;
			Kingdom.Run.Family.Family.OnFamilyChanged += RefreshHomeless;
			Kingdom.Run.Family.Family.OnFamilyChanged += RefreshHouseFilled;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// The manager may already be gone during teardown, so its instance events are
			// unsubscribed only if it exists; the static events need no instance.
			if (TPSingleton<TownManager>.Exist())
			{
				TPSingleton<TownManager>.Instance.Road.OnNewHouseBought -= RefreshHouseBuilt;
				TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged -= RefreshHomeless;
			}

			Kingdom.Run.House.House.OnHouseChanged -= RefreshHomeless;
			Kingdom.Run.House.House.OnHouseChanged -= RefreshHouseFilled;
			Kingdom.Run.Family.Family.OnFamilyChanged -= RefreshHomeless;
			Kingdom.Run.Family.Family.OnFamilyChanged -= RefreshHouseFilled;
		}
	}
}
