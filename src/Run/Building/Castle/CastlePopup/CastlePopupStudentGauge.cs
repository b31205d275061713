/*
 * Castle student gauge that shows a warning when the building has mentoring effects and a student
 * is placed but its linked mentor slot is empty. Otherwise it shows the legal state. The colour is
 * refreshed only when the state actually changes.
 */
using Kingdom.Run.Building.BuildingPopup;
using Kingdom.Run.Building.Mentoring;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupStudentGauge : BuildingPopupStudentGauge
	{
		public override void RefreshGaugeState()
		{
			BuildingPopupWorkerGauge.ProductionGaugeState previousGaugeState = this.CurrentGaugeState;
			if (this.BuildingSlot.Building.HasMentoringEffects && this.BuildingSlot.Villager != null && (this.BuildingSlot as StudentSlot).LinkedMentorSlot.Villager == null)
			{
				this.CurrentGaugeState = BuildingPopupWorkerGauge.ProductionGaugeState.Warning;
			}
			else
			{
				this.CurrentGaugeState = BuildingPopupWorkerGauge.ProductionGaugeState.Legal;
			}
			if (this.CurrentGaugeState != previousGaugeState)
			{
				this.RefreshGaugeColor();
			}
		}
	}
}
