/*
 * Worker gauge for a castle popup slot whose visibility follows BuildingSlot.CanFillGauge.
 * Visibility is rechecked when the slot's villager changes, when the static Castle.OnCastleChanged
 * event fires, and when the town castle raises OnBuildingConstruction. The tooltip applies only to
 * worker slots. For an empty worker slot, it replaces the base breakdown with the base production
 * line and the gauge completion time; for an occupied slot, it defers to the base gauge.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingPopup;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Town;
using System.Text;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupWorkerPenaltyGauge : BuildingPopupWorkerGauge, ITooltipTitleClient, ITooltipClient, ITooltipValueClient, ITooltipComputationClient
	{
		public override bool CanRefreshGaugeColor
		{
			get
			{
				// Colour changes are skipped for slots that aren't worker slots and while the
				// state is None.
				return this.BuildingSlot != null && this.BuildingSlot is WorkerSlot && this.CurrentGaugeState != BuildingPopupWorkerGauge.ProductionGaugeState.None;
			}
		}

		protected override bool CanDisplayOnVillagerChanged(Villager.Villager newVillager)
		{
			return this.BuildingSlot.CanFillGauge();
		}

		protected virtual void CheckGaugeDisplay()
		{
			// Shows or hides the whole gauge object, not just its fill.
			base.gameObject.SetActive(this.BuildingSlot.CanFillGauge());
		}

		protected void CheckCastleChanged()
		{
			this.CheckGaugeDisplay();
			// A castle change rechecks both visibility and the gauge state.
			this.RefreshGaugeState();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The static event is always unsubscribed, because it would otherwise keep a reference
			// to this destroyed gauge. The castle event is unsubscribed only while the town and
			// its building owner still exist.
			Castle.OnCastleChanged -= this.CheckCastleChanged;
			if (TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.BuildingOwner != null)
			{
				TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OnBuildingConstruction -= this.CheckGaugeDisplay;
			}
		}

		protected void Start()
		{
			Castle.OnCastleChanged += this.CheckCastleChanged;
			// The castle's construction event is only hooked when a town with a building owner
			// already exists at Start.
			if (TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.BuildingOwner != null)
			{
				TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OnBuildingConstruction += this.CheckGaugeDisplay;
			}
		}

		public override bool CanDisplayTooltip()
		{
			WorkerSlot workerSlot = this.BuildingSlot as WorkerSlot;
			return workerSlot != null;
		}

		public override ImportanceString[] GetComputationDetailsTooltipTexts()
		{
			WorkerSlot workerSlot = this.BuildingSlot as WorkerSlot;
			ImportanceString[] result;
			if (workerSlot == null)
			{
				result = null;
			}
			else
			{
				if (this.BuildingSlot.Villager == null)
				{
					StringBuilder stringBuilder = new StringBuilder();
					float gaugeCompleteTime = workerSlot.GaugeCompleteTime;
					stringBuilder.AppendLocalised("WorkerSlotEffect_ProductionTooltip_Base").AppendSpace();
					stringBuilder.AppendFormatLocalised("WorkerSlot_GaugeDuration", new object[]
					{
						string.Format("<style=\"Number\">{0}{1}</style>", "+", gaugeCompleteTime)
					});
					result = new ImportanceString[] { stringBuilder.ToImportanceString(0) };
				}
				else
				{
					result = base.GetComputationDetailsTooltipTexts();
				}
			}
			return result;
		}

		public override string GetTotalValueTooltipText()
		{
			string result;
			// An empty slot shows only the gauge duration. An occupied slot falls back to the base
			// gauge's total.
			if (this.BuildingSlot.Villager == null)
			{
				result = Localizer.Format("WorkerSlot_GaugeDuration", new object[]
				{
					string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, this.BuildingSlot.GaugeCompleteTime)
				});
			}
			else
			{
				result = base.GetTotalValueTooltipText();
			}
			return result;
		}
	}
}
