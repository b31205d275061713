/*
 * Plays a success or failure UI sound when the sibling IUnlockableDisplay reports an unlock
 * attempt. Start finds the display and subscribes to its event, which passes whether the attempt
 * succeeded; OnDestroy removes the handler. Sounds go through the shared UISFXPlayer on the
 * SoundManager singleton.
 */
using FMODUnity;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound
{
	[RequireComponent(typeof(IUnlockableDisplay))]
	public class UnlockableDisplaySFXPlayer: MonoBehaviour
	{
		[SerializeField, UnityEngine.Tooltip("When we click and succeed to unlock.")] private StudioEventEmitter unlockSuccessEmitter;
		[SerializeField, UnityEngine.Tooltip("When we click and failed to unlock.")] private StudioEventEmitter unlockFailEmitter;
		protected StudioEventEmitter UnlockFailEmitter { get => unlockFailEmitter; }
		protected StudioEventEmitter UnlockSuccessEmitter { get => unlockSuccessEmitter; }
		protected IUnlockableDisplay UnlockableDisplay { get; private set; }

		protected virtual void PlayTryUnlockedSFX(bool succeed)
		{
			// Either emitter may be left unset, and that outcome then plays nothing.
			if(succeed && unlockSuccessEmitter != null)
			{
				TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(unlockSuccessEmitter);
			}
			else if (!succeed && unlockFailEmitter != null)
			{
				TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(unlockFailEmitter);
			}
		}

		protected virtual void Start()
		{			
			UnlockableDisplay = GetComponent<IUnlockableDisplay>();
			UnlockableDisplay.OnTryUnlockSucceed += PlayTryUnlockedSFX;
		}

		protected virtual void OnDestroy()
		{
			// The guard covers destruction before Start ran, when no handler had been added.
			if(UnlockableDisplay != null)
			{
				UnlockableDisplay.OnTryUnlockSucceed -= PlayTryUnlockedSFX;
			}
		}
	}
}
