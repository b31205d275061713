/*
 * Plays UI sound effects by keeping one instantiated copy of each emitter, keyed by the emitter's
 * name with whitespace removed, and reusing that copy on later plays. Copies are created lazily
 * under this object the first time a name is played, and the stop and is-playing checks look up
 * the same key.
 */
using FMODUnity;
using Kingdom.Application.Generic.Sound.Parameters;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound
{
	public class UISFXPlayer : SerializedMonoBehaviour
	{
		/// <summary>
		/// Keys are whitespace-stripped emitter names, so an emitter named "Button Click" is stored
		/// under "ButtonClick"; the Odin base class lets this dictionary be serialized.
		/// </summary>
		[SerializeField] private Dictionary<string, StudioEventEmitter> sfxEmitters = new Dictionary<string, StudioEventEmitter>();

		public Dictionary<string,StudioEventEmitter> SfxEmitters { get { return sfxEmitters; } }

		public bool IsSFXPlaying(StudioEventEmitter uiSFXEmitter)
		{			
			//Rename the UISFX without the whitespaces for dictionary lookup.
			string uiSFXName = TPSingleton<SoundManager>.Instance.RegexWhitespace.Replace(uiSFXEmitter.name, string.Empty);
			
			if (!sfxEmitters.ContainsKey(uiSFXName))
			{
				// A name never played has no copy and counts as not playing.
				return false;
			}

			return sfxEmitters[uiSFXName].IsPlaying();
		}

		public void PlayUISFX(StudioEventEmitter uiSFXEmitter, SoundChangeParameterData changeParameterData = null)
		{
			if(uiSFXEmitter == null)
			{
				TPSingleton<SoundManager>.Instance.LogError("Trying to play a null UI SFX.");
				return;
			}

			// Checks the master level, not the SFX VCA: at 0 nothing is instantiated or played.
			if (TPSingleton<SoundManager>.Instance.MasterVolume == 0)
			{
				TPSingleton<SoundManager>.Instance.Log("Trying to play a UI SFX but the sfx volume is equal to 0 -> Abort.", CLogLevel.Verbose );
				return;
			}

			//Rename the UISFX without the whitespaces for dictionary lookup.
			string uiSFXName = TPSingleton<SoundManager>.Instance.RegexWhitespace.Replace(uiSFXEmitter.name, string.Empty);

			TPSingleton<SoundManager>.Instance.Log("Trying to play " + uiSFXName + ".");

			// The first play of a name clones the given emitter and keeps the clone; later calls
			// with any emitter whose stripped name matches reuse it, so names differing only in
			// whitespace share one instance.
			if (!sfxEmitters.ContainsKey(uiSFXName))
			{
				StudioEventEmitter uiStudioEventEmitter = Instantiate(uiSFXEmitter, this.transform);
				sfxEmitters.Add(uiSFXName, uiStudioEventEmitter);
			}

			sfxEmitters[uiSFXName].Play();

			// The parameter is set after Play, on the clone's current event instance, and only
			// when a parameter asset is linked.
			if(changeParameterData?.SoundParameter != null)
			{
				sfxEmitters[uiSFXName].EventInstance.setParameterByName(changeParameterData.SoundParameter.Id, changeParameterData.Value);
			}

			TPSingleton<SoundManager>.Instance.Log(uiSFXName + " UI SFX played.");
		}

		public void StopUISFX(StudioEventEmitter uiSFXEmitter)
		{
			if (uiSFXEmitter == null)
			{
				TPSingleton<SoundManager>.Instance.LogError("Trying to stop a null UI SFX.");
				return;
			}

			//Rename the UISFX without the whitespaces for dictionary lookup.
			string uiSFXName = TPSingleton<SoundManager>.Instance.RegexWhitespace.Replace(uiSFXEmitter.name, string.Empty);

			if (!sfxEmitters.ContainsKey(uiSFXName))
			{
				// Stopping a name that was never played does nothing.
				return;
			}

			sfxEmitters[uiSFXName].Stop();
			TPSingleton<SoundManager>.Instance.Log(uiSFXName + " UI SFX stopped.");
		}
	}
}
