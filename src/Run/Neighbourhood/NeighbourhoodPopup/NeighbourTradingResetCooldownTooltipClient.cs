/*
 * Tooltip client for the reset-cooldown control that always allows display. It supplies a
 * localized title and description, both fetched each time a getter runs so they follow the current
 * language. Start registers it with the assigned displayer when one is set.
 */
using System;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
	public class NeighbourTradingResetCooldownTooltipClient : MonoBehaviour, ITooltipTitleClient, ITooltipDescriptionClient
	{
		[SerializeField] private TPGenericTooltipDisplayer genericTooltipDisplayer;
		public event Action OnRefreshTooltip = () => { };

		public bool CanDisplayTooltip()
		{
			return true;
		}

		public StringCanDisplayTrait GetDescriptionTooltipText()
		{
			// The returned string converts implicitly to StringCanDisplayTrait.
			return Localizer.Get("NeighbourhoodPopup_Trading_Tooltip_ResetCooldown_Description");
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Get("NeighbourhoodPopup_Trading_Tooltip_ResetCooldown_Title");
		}

		private void Start()
		{
			this.genericTooltipDisplayer?.SetTooltipClient(this, true);
		}
	}
}
