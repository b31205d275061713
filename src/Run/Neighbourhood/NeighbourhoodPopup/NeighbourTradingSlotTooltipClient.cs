/*
 * Tooltip client for a numbered trading slot. The title is built from the slot number, and the
 * description differs between the central slot and the side slots. The emphasis line is chosen by
 * a serialized status. For a slot waiting for the merchant, the emphasis also depends on whether
 * trading is currently available on the manager's trading object. No emphasis icon is supplied.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using System;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
	public class NeighbourTradingSlotTooltipClient : MonoBehaviour, ITooltipTitleClient, ITooltipDescriptionClient, ITooltipEmphasisClient
	{
		[SerializeField] private TPGenericTooltipDisplayer genericTooltipDisplayer;
		/// <summary>
		/// A value of 1 selects the central-slot description; any other value selects the side-slot
		/// one.
		/// </summary>
		[SerializeField] private int slotNumber = 1;
		/// <summary>
		/// Set in the inspector and never changed by this class, so the emphasis follows the
		/// serialized value.
		/// </summary>
		[SerializeField] private EnumStatus status;
		
		public event Action OnRefreshTooltip = () => { };

		public bool CanDisplayTooltip()
		{
			return true;
		}

		public StringCanDisplayTrait GetDescriptionTooltipText()
		{
			if (this.slotNumber == 1)
			{
				return Localizer.Get("NeighbourhoodPopup_Trading_Tooltip_CentralSlot_Description");
			}
			return Localizer.Get("NeighbourhoodPopup_Trading_Tooltip_SideSlot_Description");
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Format("NeighbourhoodPopup_Trading_Tooltip_Slot_Title", this.slotNumber);
		}

		public string GetEmphasisTooltipText()
		{
			switch (this.status)
			{
				case EnumStatus.Available:
					// An available slot gets empty emphasis text, as does any value outside the
					// three cases.
					return string.Empty;
				case EnumStatus.WaitingForMerchant:
					if (TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.IsTradingAvailable)
					{
						return Localizer.Get("NeighbourhoodPopup_Trading_Tooltip_WaitingSlot_Emphase");
					}
					else
					{
						return Localizer.Get("NeighbourhoodPopup_Trading_Tooltip_ErnestoAway_Emphase");
					}
				case EnumStatus.LockedTrader:
					return Localizer.Get("NeighbourhoodPopup_Trading_Tooltip_LockedSlot_Emphase");
				default:
					return string.Empty;
			}
		}

		public ScaledSprite GetEmphasisTooltipIcon()
		{
			return null;
		}

		private void Start()
		{
			this.genericTooltipDisplayer?.SetTooltipClient(this, true);
		}

		public enum EnumStatus
		{
			Available,
			WaitingForMerchant,
			LockedTrader
		}
	}
}
