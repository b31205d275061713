/*
 * Writes every cost of the next house as localized text joined by a separator. It refreshes when a
 * house is bought and when the language changes, since RefreshText calls Refresh. The subscription
 * made in Start is removed in OnDestroy, but only while the TownManager still exists.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.House.Display
{
	public class HouseCostDisplay : DynamicLocalizedMonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI houseCostText;

		[SerializeField]
		private string resourceFormatTextKey;

		[SerializeField]
		private string resourceSeparator = " ";

		public void Refresh()
		{
			houseCostText.text = GetHouseCostLocalized();
		}

		protected string GetHouseCostLocalized()
		{
			string text = string.Empty;
			// Resolves to null when the TownManager instance or the cost set is missing, and the
			// method then returns an empty string.
			ResourceAmount[] costs = TPSingleton<TownManager>.Instance?.Road.NewHouseCosts?.Costs;
			if (costs != null && costs.Length != 0)
			{
				for (int i = 0; i < costs.Length; i++)
				{
					// Each entry is formatted with its amount and resource id, and a separator is
					// appended.
					text = text + TPLib.Localization.Localizer.Format(resourceFormatTextKey, costs[i].Amount, costs[i].Resource.Id) + resourceSeparator;
				}
				if (text.Length > 0)
				{
					// Drops the trailing separator. For example, with two costs "A" and "B" and
					// separator " ", "A B " becomes "A B".
					text = text.Remove(text.Length - resourceSeparator.Length);
				}
			}
			return text;
		}

		protected void Start()
		{
			TPSingleton<TownManager>.Instance.Road.OnNewHouseBought += Refresh;
			Refresh();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (TPSingleton<TownManager>.Exist())
			{
				TPSingleton<TownManager>.Instance.Road.OnNewHouseBought -= Refresh;
			}
		}

		protected override void RefreshText()
		{
			Refresh();
		}
	}
}
