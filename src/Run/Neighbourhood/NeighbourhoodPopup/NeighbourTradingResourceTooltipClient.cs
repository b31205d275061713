/*
 * Tooltip client for one side of a trading space. It describes either the asked or the given
 * resource, as chosen by a serialized flag, in a single localized line. The resource name is read
 * from the linked trading space each time the lines are built. Refresh raises OnRefreshTooltip so
 * a listener can rebuild the tooltip after the trade changes.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using System;
using System.Collections.Generic;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
	public class NeighbourTradingResourceTooltipClient : MonoBehaviour, ITooltipMinimalisticClient
	{
		[SerializeField] private TPGenericTooltipDisplayer genericTooltipDisplayer;
		[SerializeField] private NeighbourhoodPopupTradingSpace tradingSpace;
		/// <summary>
		/// True reads ResourceAsked; false reads ResourceGiven.
		/// </summary>
		[SerializeField] private bool isResourceAsked = true;
		public event Action OnRefreshTooltip = () => { };

		public bool CanDisplayTooltip()
		{
			return true;
		}

		public IconString[] GetTooltipLines()
		{
			var list = new List<IconString>();
			var iconString = new IconString
			{
				Icon = null,
				Text = this.isResourceAsked ? 
					Localizer.Format("NeighbourhoodPopup_Trading_Tooltip_ResourceAsked", Localizer.Get(this.tradingSpace.ResourceAsked.Resource.NameLocaKey)) 
					: Localizer.Format("NeighbourhoodPopup_Trading_Tooltip_ResourceGiven", Localizer.Get(this.tradingSpace.ResourceGiven.Resource.NameLocaKey))
			};
			list.Add(iconString);

			return list.ToArray();
		}

		public void Refresh()
		{
			this.OnRefreshTooltip.Invoke();
		}

		private void Start()
		{
			this.genericTooltipDisplayer?.SetTooltipClient(this, true);
		}
	}
}
