/*
 * Binds one UI toggle to one speed index. Turning the toggle on resumes time if needed and selects
 * that speed. The toggle switches on whenever the shared state shows that speed running. It also
 * supplies a tooltip word showing the speed number.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using System.Text;
using TPLib;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;


#pragma warning disable 0414
#pragma warning disable 0169

namespace Kingdom.Run.Timing
{
	public class TimeToggle : MonoBehaviour, ITooltipSingleWordClient
	{
		[SerializeField]
		private int speedIndex;

		[SerializeField] private Toggle timeToggle;
		[SerializeField] private TPGenericTooltipDisplayer genericTooltipDisplayer;

		public void OnSpeedToggle(bool isToggled)
		{
			if (isToggled == false)
			{
				return;
			}

			// ChangeSpeedId ignores requests while paused, so play is resumed first.
			if (TimeManager.Instance.AvailableSpeedsList.IsPaused == true)
			{
				TimeManager.Instance.Play(true);
			}
			TimeManager.Instance.ChangeSpeed(this.speedIndex);
		}

		private void RefreshToggle()
		{
			// This only ever switches the toggle on. A paused state or another speed leaves it
			// unchanged here.
			if (TimeManager.Instance.AvailableSpeedsList.IsPaused == false && TimeManager.Instance.AvailableSpeedsList.CurrentSpeedId == this.speedIndex)
			{
				this.timeToggle.isOn = true;
			}
		}

		private void Start()
		{
			TimeManager.Instance.AvailableSpeedsList.OnSpeedChanged += RefreshToggle;
			TimeManager.Instance.AvailableSpeedsList.OnPauseChanged += RefreshToggle;

			this.genericTooltipDisplayer?.SetTooltipClient(this, true);
		}

		public bool CanDisplayTooltip()
		{
			return true;
		}

		public string GetWord()
		{
			StringBuilder stringBuilder = new StringBuilder();

			// The index is shown 1-based, so speedIndex 0 displays as 1.
			stringBuilder.AppendFormatLocalised(
				"Time_Tooltip_Speed",
				new object[] { $"<style=\"Number\">{speedIndex + 1}</style>" });

			return stringBuilder.ToString();
		}

		public event System.Action OnRefreshTooltip = () => { };
	}
}
