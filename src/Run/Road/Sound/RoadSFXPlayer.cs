/*
 * Plays the house construction sound through the UI sound player whenever the town road raises
 * OnNewHouseBought. It subscribes in Start and unsubscribes on destroy while the manager and road
 * still exist.
 */
using FMODUnity;
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Road.Sound
{
	public class RoadSFXPlayer : MonoBehaviour
	{
		[SerializeField]
		private StudioEventEmitter houseConstructionEmitter;

		protected virtual void OnDestroy()
		{
			if (TownManager.Exist() && TPSingleton<TownManager>.Instance.Road != null)
			{
				TownManager.Instance.Road.OnNewHouseBought -= PlayConstructionSFX;
			}
		}

		protected virtual void PlayConstructionSFX()
		{
			if (houseConstructionEmitter != null)
			{
				SoundManager.Instance.UISFXPlayer.PlayUISFX(houseConstructionEmitter);
			}
		}

		protected virtual void Start()
		{
			TownManager.Instance.Road.OnNewHouseBought += PlayConstructionSFX;
		}
	}
}
