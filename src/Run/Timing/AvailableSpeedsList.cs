/*
 * Holds the time-speed presets and the shared pause and current-speed state that the timing code
 * reads. TimeManager calls Init to reset to the default speed in the paused state, then drives
 * ChangePause and ChangeSpeedId. UI components listen to OnPauseChanged and OnSpeedChanged to
 * refresh themselves. Speeds flagged for debug mode can only be selected while
 * DebugManager.DebugMode is on.
 */
using Sirenix.OdinInspector;
using System;
using TPLib;
using TPLib.Debugging;
using UnityEngine;


#pragma warning disable 0414
#pragma warning disable 0169

namespace Kingdom.Run.Timing
{
	[CreateAssetMenu(fileName = "Available Speeds 01",
					 menuName = "Kingdom/Time/Available Speeds",
					 order = 0)]
	public class AvailableSpeedsList : SerializedScriptableObject
	{
		/// <summary>
		/// One preset, where HoursPerSec is how many in-game hours pass per real second, between 1
		/// and 10000.
		/// </summary>
		public class Speed
		{
			[SerializeField, UnityEngine.Tooltip("This means it will only be available if the DebugManager is in DebugMode")]
			private bool onlyInDebugMode;
			[SerializeField, Range(1f, 10000f)]
			private float hoursPerSec = 12f;

			public bool OnlyInDebugMode => onlyInDebugMode;
			public float HoursPerSec => hoursPerSec;
		}


		[SerializeField] private Speed[] availableSpeeds;
		[SerializeField] private int defaultSpeedId;

		public event Action OnPauseChanged = ()  => { };
		public event Action OnSpeedChanged = ()  => { };

		public Speed[] AvailableSpeeds => availableSpeeds;
		public int CurrentSpeedId { get; set; }
		public int DefaultSpeedId => defaultSpeedId;
		public bool IsPaused { get; private set; }

		/// <summary>
		/// Reports the rate of the default speed, or an error text when defaultSpeedId falls
		/// outside the array.
		/// </summary>
		private string CurrentSpeedString
		{
			get
			{
				if (defaultSpeedId < 0 || defaultSpeedId >= AvailableSpeeds.Length)
				{
					return "ERROR: defaultSpeedId is not in AvailableSpeeds range";
				}

				return $"Currently {availableSpeeds[defaultSpeedId].HoursPerSec} hours/sec";
			}
		}


		public void ChangePause(bool isPaused)
		{
			if (isPaused == IsPaused)
			{
				return;
			}

			// IsPaused is set before the speed reset below because ChangeSpeedId returns early
			// while paused, so the reset would be skipped otherwise.
			IsPaused = isPaused;

			// Resuming while a debug-only speed is selected falls back to the default speed.
			if (IsPaused == false && AvailableSpeeds[CurrentSpeedId].OnlyInDebugMode == true)
			{
				ChangeSpeedId(DefaultSpeedId);
			}

			OnPauseChanged();
		}

		public void ChangeSpeedId(int newSpeedId, bool forceChange = false)
		{
			if (IsPaused == true && forceChange == false)
			{
				return;
			}

			// Out-of-range requests snap to the nearest end. With three speeds, 5 becomes 2 and -1
			// becomes 0, so stepping past either end lands on the current speed and is rejected
			// just below.
			newSpeedId = Mathf.Clamp(newSpeedId, 0, availableSpeeds.Length - 1);

			if (newSpeedId == this.CurrentSpeedId)
			{
				TimeManager.Instance.Log("Failed to change the time speed because the new speed does not exist or is the same as the current one.");
				return;
			}

			if (availableSpeeds[newSpeedId].OnlyInDebugMode == true && DebugManager.DebugMode == false)
			{
				TimeManager.Instance.Log($"Failed to change the time speed index because the speed {newSpeedId} is only available in debug mode.");
				return;
			}

			CurrentSpeedId = Mathf.Clamp(newSpeedId, 0, availableSpeeds.Length - 1);
			TimeManager.Instance.Log($"Current speed changed => {this.AvailableSpeeds[this.CurrentSpeedId].HoursPerSec} hours / sec.");
			// OnSpeedChanged fires only when the index actually changes.
			OnSpeedChanged();
		}
		public void Init()
		{
			// No events are raised here, so listeners must read the state themselves after Init.
			this.CurrentSpeedId = defaultSpeedId;
			TimeManager.Instance.Log($"Init seed at: {this.AvailableSpeeds[this.CurrentSpeedId].HoursPerSec} hours / sec.");
			IsPaused = true;
		}
	}
}
