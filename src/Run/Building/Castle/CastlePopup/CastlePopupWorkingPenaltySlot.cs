/*
 * Castle popup working slot for penalty slots. While no villager sits in the chair, it shows the
 * missing-villager chair sprite and a penalty resource display, and it builds an effects tooltip
 * giving the penalty amount and gauge time. With a villager present, the default chair is shown
 * and the penalty display is hidden.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingPopup.EffectDataDisplay;
using Kingdom.Run.Building.Castle.CastlePopup.EffectDataDisplay;
using Kingdom.Run.Villager.Identity.Portrait;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupWorkingPenaltySlot : CastlePopupWorkingSlot
	{
		/// <summary>
		/// Null when the current slot is not a CastleWorkerPenaltySlot; the penalty display then
		/// receives a null slot and null effect data.
		/// </summary>
		public CastleWorkerPenaltySlot CastlePenaltySlot => VillagerSlot as CastleWorkerPenaltySlot;

		[SerializeField] private Image chairBGImage;
		[SerializeField] private Sprite defaultChairBG;
		[SerializeField] private Sprite missingVillagerChairBG;
		[SerializeField] private PenaltyResourceEffectDataDisplay penaltyResourceDisplay;

		public override void ChangeVillagerSlot(Villager.Slot.VillagerSlot newSlot)
		{
			base.ChangeVillagerSlot(newSlot);

			penaltyResourceDisplay?.ChangeWorkerSlot(CastlePenaltySlot);
			penaltyResourceDisplay?.ChangeProductionEffectData(CastlePenaltySlot?.PenaltyProductionEffectData);
		}

		public EffectsTooltipData[] GetTooltipEffectsContent()
		{
			CastleWorkerPenaltySlot castleWorkerPenaltySlot;
			EffectsTooltipData[] effectsTooltipData;

			// Yields one entry only for an empty penalty slot; an occupied or non-penalty slot
			// returns null rather than an empty array.
			if (VillagerSlot.Villager == null && (castleWorkerPenaltySlot = VillagerSlot as CastleWorkerPenaltySlot) != null)
			{
				effectsTooltipData = new[]
				{
					new EffectsTooltipData(
						Localizer.Format("CastlePopupSlot_WorkerPenaltyTooltip_Effects",
							TextUtils.FormatIconNumber(castleWorkerPenaltySlot.PenaltyResourceAmount.Amount, null, castleWorkerPenaltySlot.PenaltyResourceAmount.Resource.Id),
							castleWorkerPenaltySlot.GaugeCompleteTime))
				};

				return effectsTooltipData;
			}

			return null;
		}

		public override void Refresh()
		{
			base.Refresh();

			penaltyResourceDisplay?.gameObject.SetActive(VillagerSlot.Villager == null);

			if (VillagerSlot.Villager != null)
			{
				chairBGImage.sprite = defaultChairBG;
			}
			else
			{
				chairBGImage.sprite = missingVillagerChairBG;

				penaltyResourceDisplay?.Refresh();
			}
		}
	}
}
