/*
 * Links a UI toggle to pausing: turning it on pauses time, and it is switched on whenever the
 * shared state becomes paused.
 */
using TPLib;
using UnityEngine;
using UnityEngine.UI;


#pragma warning disable 0414
#pragma warning disable 0169

namespace Kingdom.Run.Timing
{
	public class PauseToggle : MonoBehaviour
	{
		[SerializeField] private Toggle pauseToggle;


		public void OnPauseToggle(bool isToggled)
		{
			// Toggle-off events are ignored, so resuming is left to other controls.
			if (isToggled == false)
			{
				return;
			}

			TimeManager.Instance.Play(false);
		}


		private void RefreshToggle()
		{
			if(TimeManager.Instance.AvailableSpeedsList.IsPaused == true)
			{
				this.pauseToggle.isOn = true;
			}
		}

		private void Start()
		{
			TimeManager.Instance.AvailableSpeedsList.OnPauseChanged += RefreshToggle;
		}
	}
}
