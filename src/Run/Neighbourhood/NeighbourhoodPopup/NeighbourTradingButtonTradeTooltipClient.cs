/*
 * Tooltip client for the trade button: it always allows display and returns one localized text
 * line with no icon. Start registers it with the assigned displayer and skips registration when
 * none is set. Nothing in this class raises OnRefreshTooltip.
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
	public class NeighbourTradingButtonTradeTooltipClient : MonoBehaviour, ITooltipMinimalisticClient
	{
		[SerializeField] private TPGenericTooltipDisplayer genericTooltipDisplayer;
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
				Text = Localizer.Get("NeighbourhoodPopup_Trading_Tooltip_Trade")
			};
			list.Add(iconString);

			return list.ToArray();
		}

		private void Start()
		{
			this.genericTooltipDisplayer?.SetTooltipClient(this, true);
		}
	}
}
