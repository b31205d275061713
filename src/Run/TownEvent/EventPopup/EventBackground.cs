/*
 * Starts and stops this background's FMOD ambiance through the sound manager's ambiance player.
 * Each instance passes its own serialized emitter, so every play should be paired with a stop on
 * the same instance.
 */
using Kingdom.Application.Generic.Sound;
using FMODUnity;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public class EventBackground : MonoBehaviour
	{
		#region Fields

		[SerializeField] private StudioEventEmitter studioEventEmitter;

		#endregion

		#region Methods

		public void PlayAmbiance()
		{
			TPSingleton<SoundManager>.Instance.AmbiancePlayer.PlayUISFX(studioEventEmitter, null);
		}

		public void StopAmbiance()
		{
			TPSingleton<SoundManager>.Instance.AmbiancePlayer.StopUISFX(studioEventEmitter);
		}
		#endregion
	}
}
