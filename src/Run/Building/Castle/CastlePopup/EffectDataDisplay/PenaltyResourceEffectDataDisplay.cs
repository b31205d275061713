/*
 * Penalty resource display whose tooltip shows only for an empty, unlocked slot, while its tooltip
 * content is available for any empty slot.
 */
using Kingdom.Run.Building.BuildingPopup.EffectDataDisplay;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup.EffectDataDisplay
{
	public class PenaltyResourceEffectDataDisplay : ResourceEffectDataDisplay
	{
		public override bool CanDisplayTooltip()
		{
			return WorkerSlot?.Villager == null && !WorkerSlot.IsLocked;
		}

		public override bool CanGetTooltipContent()
		{
			return WorkerSlot?.Villager == null;
		}
	}
}
