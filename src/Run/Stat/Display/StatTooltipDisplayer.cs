/*
 * Opens StatTooltip for a stat set through ChangeStat, passing its display direction and max-value
 * flag into the tooltip.
 */
using TPLib.UI;

using UnityEngine;

namespace Kingdom.Run.Stat.Display
{
	public class StatTooltipDisplayer : TooltipBaseDisplayer
	{
		[SerializeField]
		private Direction displayDirection;
		[SerializeField]
		private bool showMaxValue = true;

		private StatTooltip statTooltip;

		public Stat Stat { get; private set; }


		protected override System.Type TooltipType
		{
			get
			{
				return typeof(StatTooltip);
			}
		}

		public void ChangeStat(Stat newStat)
		{
			if(newStat == Stat)
				return;

			// Computed before Stat changes: the open tooltip is refreshed only if it currently
			// shows this displayer's old stat, compared by Id.
			bool refresh = statTooltip != null && statTooltip.Displayed
				&& Stat != null && statTooltip.LinkedStat != null
				&& statTooltip.LinkedStat.Id == Stat.Id;
			Stat = newStat;

			if(refresh)
			{
				SetTooltipContent(statTooltip);
				statTooltip.Display();
			}
		}

		protected override bool CanDisplayTooltip()
		{
			return Stat != null;
		}

		protected override void SetTooltipContent(TooltipBase tooltip)
		{
			base.SetTooltipContent(tooltip);
			// The tooltip is cached so ChangeStat and OnDisable can tell whether it is showing
			// this displayer's stat.
			statTooltip = (StatTooltip)tooltip;
			statTooltip.DirectedFollowElement?.ChangeDirection(displayDirection);
			statTooltip.ShowMaxValue = showMaxValue;
			statTooltip.SetContent(Stat);
		}

		private void OnDisable()
		{
			// Hides the tooltip only when it shows this displayer's stat, leaving it open if it is
			// showing a different stat.
			if(statTooltip != null && statTooltip.Displayed
				&& Stat != null && statTooltip.LinkedStat != null
				&& statTooltip.LinkedStat.Id == Stat.Id)
			{
				DisplayTooltip(false);
			}
		}
	}
}
