/*
 * Castle popup slot for a working building slot. ChangeVillagerSlot moves the portrait's star
 * refresh and the production-effect handlers from the old slot to the new one, hands the new slot
 * to the title, gauge, villager effect and effect display groups, and then lets the base class
 * switch the slot. Refresh gives the portrait its building and work, then sets gauge and
 * production visibility. Resource production events from the building's effects are forwarded only
 * when they concern this slot's villager.
 */
using Kingdom.Run.Building.BuildingPopup;
using Kingdom.Run.Building.BuildingPopup.EffectDataDisplay;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Resource;
using Kingdom.Run.Villager.Identity.Portrait;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupWorkingSlot : CastlePopupSlot
	{
		public BuildingPopupWorkerGauge BuildingPopupWorkerGauge => buildingPopupWorkerGauge;

		public WorkerSlot WorkerSlot => VillagerSlot as WorkerSlot;

		private VillagerWorkAbilityPortrait VillagerWorkAbilityPortrait => VillagerPortraitPanel as VillagerWorkAbilityPortrait;

		[SerializeField] private ConditionEffectDataDisplayGroup conditionEffectDataDisplayGroup;
		[SerializeField] private ProductionEffectDataDisplayGroup productionEffectDataDisplayGroup;
		[SerializeField] private BuildingPopupWorkerGauge buildingPopupWorkerGauge;
		[SerializeField] private CastlePopupWorkingSlotTitle slotTitle;
		[SerializeField] private WorkerSlotVillagerEffectDisplay workerSlotVillagerEffectDisplay;
		[SerializeField] private CanvasGroup gaugeCanvasGroup;
		[SerializeField] private CanvasGroup productionCanvasGroup;
		[SerializeField] private UnityEngine.UI.Image villagerLockFeedback;

		public override void ChangeVillagerSlot(Villager.Slot.VillagerSlot newSlot)
		{
			BuildingSlot buildingSlot;

			if (newSlot == VillagerSlot)
			{
				return;
			}

			// WorkerSlot still reads the old slot here because base.ChangeVillagerSlot runs last;
			// calling it earlier would unsubscribe from the new slot and leave the old handlers
			// attached.
			if (WorkerSlot != null)
			{
				WorkerSlot.OnGaugeCompleted -= VillagerWorkAbilityPortrait.StarsPanel.RefreshStars;

				if (WorkerSlot.Building.BuildingEffects.HasProdEffects)
				{
					for (int i = 0; i < WorkerSlot.Building.BuildingEffects.ProductionsEffects.Effects.Length; i++)
					{
						if (WorkerSlot.Building.BuildingEffects.ProductionsEffects.Effects[i] is ProduceResourceWithStatBonusEffect produceResourceWithStatBonusEffect)
						{
							produceResourceWithStatBonusEffect.OnWorkerResourcesProduced -= TriggerResourceProduceEvent;
						}
					}
				}
			}

			// A slot that is not a BuildingSlot leaves buildingSlot null, and that null is passed
			// on to the child displays below.
			if ((buildingSlot = newSlot as BuildingSlot) != null)
			{
				buildingSlot.OnGaugeCompleted += VillagerWorkAbilityPortrait.StarsPanel.RefreshStars;

				if (buildingSlot.Building.BuildingEffects.HasProdEffects)
				{
					for (int i = 0; i < buildingSlot.Building.BuildingEffects.ProductionsEffects.Effects.Length; i++)
					{
						if (buildingSlot.Building.BuildingEffects.ProductionsEffects.Effects[i] is ProduceResourceWithStatBonusEffect produceResourceWithStatBonusEffect)
						{
							produceResourceWithStatBonusEffect.OnWorkerResourcesProduced += TriggerResourceProduceEvent;
						}
					}
				}
			}

			slotTitle.ChangeVillagerSlot(buildingSlot);
			buildingPopupWorkerGauge.ChangeBuildingSlot(buildingSlot);
			workerSlotVillagerEffectDisplay.ChangeWorkerSlot(buildingSlot as WorkerSlot);
			conditionEffectDataDisplayGroup?.ChangeBuildingSlot(buildingSlot);
			productionEffectDataDisplayGroup?.ChangeBuildingSlot(buildingSlot);

			base.ChangeVillagerSlot(newSlot);
		}

		public override void Refresh()
		{
			// Set before base.Refresh runs; both values become null when the slot is not a
			// WorkerSlot.
			VillagerWorkAbilityPortrait.Building = WorkerSlot?.Building;
			VillagerWorkAbilityPortrait.WorkOverride = WorkerSlot?.LinkedWork;

			base.Refresh();

			// Because && binds before ||, this is true for an occupied slot in a building with
			// production effects, or for any penalty slot even when empty. An occupied slot in a
			// building without production effects gives false, which hides both the gauge and the
			// production group.
			bool hasWorkerAndWorkingNeeds = WorkerSlot.Villager != null && WorkerSlot.Building.BuildingEffects.HasProdEffects ||
			                                WorkerSlot is CastleWorkerPenaltySlot;

			gaugeCanvasGroup.alpha = hasWorkerAndWorkingNeeds ? 1 : 0;

			buildingPopupWorkerGauge.RefreshGaugeTime();

			productionCanvasGroup.alpha = hasWorkerAndWorkingNeeds ? 1 : 0;

			if (villagerLockFeedback != null)
			{
				// The lock feedback image is shown only while a villager occupies the slot.
				villagerLockFeedback.enabled = WorkerSlot.Villager != null;
			}

			conditionEffectDataDisplayGroup?.Refresh();
			productionEffectDataDisplayGroup?.Refresh();
			slotTitle.Refresh();
		}

		/// <summary>
		/// The gauge handler and the production-effect handlers are removed here.
		/// </summary>
		private void OnDestroy()
		{
			if (WorkerSlot != null)
			{
				WorkerSlot.OnGaugeCompleted -= VillagerWorkAbilityPortrait.StarsPanel.RefreshStars;

				if (WorkerSlot.Building.BuildingEffects.HasProdEffects)
				{
					for (int i = 0; i < WorkerSlot.Building.BuildingEffects.ProductionsEffects.Effects.Length; i++)
					{
						if (WorkerSlot.Building.BuildingEffects.ProductionsEffects.Effects[i] is ProduceResourceWithStatBonusEffect produceResourceWithStatBonusEffect)
						{
							produceResourceWithStatBonusEffect.OnWorkerResourcesProduced -= TriggerResourceProduceEvent;
						}
					}
				}
			}
		}

		private void TriggerResourceProduceEvent(Villager.Villager worker, ResourceAmount[] resourceAmounts)
		{
			// The handler is attached to a building-wide effect that passes the producing
			// villager, so every subscribed slot of that building receives each event; only the
			// slot holding that villager forwards it.
			if (worker == WorkerSlot?.Villager)
			{
				TriggerResourceChangedEvent(resourceAmounts);
			}
		}
	}
}
