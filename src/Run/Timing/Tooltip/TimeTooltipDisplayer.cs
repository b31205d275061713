/*
 * Supplies a title, a description and a breakdown of remaining time to the generic tooltip
 * displayer. On every in-game day change it raises OnRefreshTooltip so the shown tooltip can be
 * rebuilt.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using System.Text;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

#pragma warning disable 0414
#pragma warning disable 0169

namespace Kingdom.Run.Timing.Tooltip
{
	public class TimeTooltipDisplayer : MonoBehaviour, TooltipClassInterface.ITooltipTitleClient, ITooltipDescriptionClient, ITooltipComputationClient
    {
		[SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;


		// ===== Display interface

		public bool CanDisplayTooltip()
		{
			return true;
		}

		public ImportanceString[] GetComputationDetailsTooltipTexts()
		{
			// For example, on 10 February 1050 with an end date of 1 January 1101: 28 - 10 gives
			// 18 days, 12 - 2 gives 10 months, and (1101 - 1) - 1050 gives 50 years.
			int dayLeftInMonth = System.DateTime.DaysInMonth(TimeManager.Instance.CurrentDate.Year, TimeManager.Instance.CurrentDate.Month) - TimeManager.Instance.CurrentDate.Day;
			int monthLeftInYear = 12 - TimeManager.Instance.CurrentDate.Month;
			int yearLeft = (TimeManager.Instance.EndDate.Year - 1) - TimeManager.Instance.CurrentDate.Year;

			StringBuilder computationString = new StringBuilder();

            computationString.AppendFormat("<color=#{0}>", "603E2C");
			computationString.AppendFormatLocalised("Time_Tooltip_Computation", new object[] { yearLeft, monthLeftInYear, dayLeftInMonth });
            computationString.Append("</font>");

            return new ImportanceString[]
			{
				computationString.ToImportanceString(),
			};
		}

		public StringCanDisplayTrait GetDescriptionTooltipText()
		{
			return Localizer.Get("Time_Tooltip_Description");
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Get("Time_Tooltip_Title");
		}


		// ===== Start

		private void Start()
        {
			// The null-conditional call skips registration when no displayer is assigned.
			this.tooltipDisplayer?.SetTooltipClient(this, true);

            TimeManager.Instance.OnDayChanged += RefreshTooltip;
        }


        // ===== OnDestroy

        private void OnDestroy()
        {
            // TimeManager may already be destroyed during teardown, so unhooking is skipped in
            // that case.
            if (TimeManager.Exist())
            {
                TimeManager.Instance.OnDayChanged -= RefreshTooltip;
            }
        }

        private void RefreshTooltip()
        {
            OnRefreshTooltip?.Invoke();
        }

        public event System.Action OnRefreshTooltip = () => { };
    }
}
