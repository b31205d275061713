/*
 * Warning display for a penalty slot. Its title and description come from serialized localization
 * keys, and its effects lines come from the linked CastlePopupWorkingPenaltySlot, which returns
 * null unless that slot is an empty penalty slot.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupWorkingPenaltySlotWarningDisplay : CastlePopupSlotWarningDisplay, ITooltipEffectsClient
	{
		[SerializeField] private string tooltipTitleTextKey;
		[SerializeField] private string tooltipDescriptionTextKey;
		[SerializeField] private CastlePopupWorkingPenaltySlot castlePopupWorkingPenaltySlot;

		public override StringCanDisplayTrait GetDescriptionTooltipText()
		{
			return Localizer.Get(tooltipDescriptionTextKey);
		}

		public EffectsTooltipData[] GetEffectsTooltipTexts()
		{
			return castlePopupWorkingPenaltySlot.GetTooltipEffectsContent();
		}

		public override string GetTitleTooltipText()
		{
			return Localizer.Get(tooltipTitleTextKey);
		}
	}
}
