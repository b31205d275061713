/*
 * Controls game audio levels through five FMOD VCAs (master, music, SFX, ambiance, UI) and exposes
 * the players for music, UI effects and ambiance. Awake fetches the VCA handles and sets each one
 * to full level; the Change methods and Deserialize then write levels, while the volume properties
 * and Serialize read them back from FMOD. Static helpers set FMOD Studio global parameters and, as
 * dev console commands, set VCA levels by path without using the instance.
 */
using Framework;
using FMODUnity;
using Kingdom.Application.Generic.Sound.Parameters;
using System.Text.RegularExpressions;
using TPLib.Debugging.Console;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Application.Generic.Sound
{
	public class SoundManager : Manager<SoundManager>, Framework.Save.ISerializable
	{
		public class Constants
		{
			/// <summary>
			/// Matches runs of whitespace; UISFXPlayer strips emitter names with it to build
			/// dictionary keys.
			/// </summary>
			public const string WhiteSpaceRegexKey = @"\s+";

			/// <summary>
			/// Paths given to RuntimeManager.GetVCA; each must match a VCA defined in the FMOD
			/// Studio project.
			/// </summary>
			public const string VcaSFXPath = "vca:/SFX";
			public const string VcaMusicPath = "vca:/MUSIC";
			public const string VcaMasterPath = "vca:/MASTER";
			public const string VcaAmbiancePath = "vca:/AMB";
			public const string VcaUIPath = "vca:/UI";

			public const string AmbTownZoom = "Amb_Town_Zoom";
			public const string HouseCount = "House_Count";
			public const string BuildingNbBuilt = "BuildingNbBuilt";
		}

		#region Class Variables

		#region Private

		[SerializeField] private MusicPlayer musicPlayer;
		[SerializeField] private UISFXPlayer uiSFXPlayer;
		[SerializeField] private AmbiancePlayer ambiancePlayer;

		/// <summary>
		/// Each VCA handle has a float field that its volume property overwrites with the live
		/// level on every read.
		/// </summary>
		private FMOD.Studio.VCA masterVca;
		private float masterVolume;
		private FMOD.Studio.VCA musicVca;
		private float musicVolume;
		private FMOD.Studio.VCA sfxVca;
		private float sfxVolume;
		private FMOD.Studio.VCA uiVca;
		private float uiVolume;
		private FMOD.Studio.VCA ambianceVca;
		private float ambianceVolume;

		#endregion Private

		#region Public

		/// <summary>
		/// Save payload with the five VCA levels; Serialize fills it from FMOD and Deserialize
		/// applies it.
		/// </summary>
		public class SoundManagerSerialized : Framework.Save.ISerializedData
		{
			public float AmbianceVolume { get; set; }
			public float MasterVolume { get; set; }
			public float MusicVolume { get; set; }
			public float SFXVolume { get; set; }
			public float UIVolume { get; set; }
		}

		#endregion Public

		#endregion Class Variables

		#region Class Properties

		#region Public

		/// <summary>
		/// Queries FMOD on each read, so the result reflects changes made by any caller, including
		/// the dev console commands.
		/// </summary>
		public float AmbianceVolume
		{
			get
			{
				ambianceVca.getVolume(out ambianceVolume);
				return ambianceVolume;
			}
		}

		public float MasterVolume
		{
			get
			{
				masterVca.getVolume(out masterVolume);
				return masterVolume;
			}
		}

		public float MusicVolume
		{
			get
			{
				musicVca.getVolume(out musicVolume);
				return musicVolume;
			}
		}

		public float SFXVolume
		{
			get
			{
				sfxVca.getVolume(out sfxVolume);				
				return sfxVolume;
			}
		}

		public float UIVolume
		{
			get
			{
				uiVca.getVolume(out uiVolume);				
				return uiVolume;
			}
		}

		public MusicPlayer MusicPlayer { get { return musicPlayer; } }
		public UISFXPlayer UISFXPlayer { get { return uiSFXPlayer; } }
		public AmbiancePlayer AmbiancePlayer { get { return ambiancePlayer; } }
		public Regex RegexWhitespace { get; private set; }

		#endregion Public

		#endregion Class Properties

		#region Methods

		#region Public

		/// <summary>
		/// Sends the asset's current Value under its parameter id, affecting every event that uses
		/// that global parameter; unlike Trigger, this path does no null checks, so the data and
		/// its SoundParameter must be set.
		/// </summary>
		public static void SetGlobalParameter(SoundChangeParameterData soundParameterData)
		{
			RuntimeManager.StudioSystem.setParameterByName(soundParameterData.SoundParameter.Id, soundParameterData.Value);
		}

		public static void SetGlobalParameter(string soundParameterId, float value)
		{
			RuntimeManager.StudioSystem.setParameterByName(soundParameterId, value);
		}

		/// <summary>
		/// Writes straight to the VCA; the level is not stored here and is read back from FMOD when
		/// needed.
		/// </summary>
		public void ChangeAmbianceVolume(float volume)
		{
			ambianceVca.setVolume(volume);
		}

		public void ChangeMasterVolume(float volume)
		{
			masterVca.setVolume(volume);
		}

		public void ChangeMusicVolume(float volume)
		{
			musicVca.setVolume(volume);
		}

		public void ChangeSFXVolume(float volume)
		{
			sfxVca.setVolume(volume);
		}

		public void ChangeUIVolume(float volume)
		{
			uiVca.setVolume(volume);
		}

		#endregion Public

		#region Events

		protected override void Awake()
		{
			base.Awake();
			// Returns early when the base class marks this instance invalid, leaving the regex and
			// VCA handles unset.
			if(!_IsValid)
			{
				return;
			}

			// Must exist before UISFXPlayer looks up emitters, since every lookup strips names
			// with it.
			RegexWhitespace = new Regex(Constants.WhiteSpaceRegexKey);

			//We use VCA in order to have multiple different level of mixing.			
			sfxVca = RuntimeManager.GetVCA(Constants.VcaSFXPath);
			musicVca = RuntimeManager.GetVCA(Constants.VcaMusicPath);
			masterVca = RuntimeManager.GetVCA(Constants.VcaMasterPath);
			ambianceVca = RuntimeManager.GetVCA(Constants.VcaAmbiancePath);
			uiVca = RuntimeManager.GetVCA(Constants.VcaUIPath);

			// Every VCA starts at full level; Deserialize overwrites these with saved levels and
			// relies on the handles fetched above.
			ChangeMasterVolume(1.0f);
			ChangeMusicVolume(1.0f);
			ChangeSFXVolume(1.0f);
			ChangeAmbianceVolume(1.0f);
			ChangeUIVolume(1.0f);
		}

		/// <summary>
		/// Debug commands fetch the VCA by path on every call, so they work without the instance's
		/// cached handles.
		/// </summary>
		[DevConsoleCommand("VolumeChangeAmbiance")]
		public static void DbgChangeAmbianceVolume(float volume)
		{
			FMODUnity.RuntimeManager.GetVCA(Constants.VcaAmbiancePath).setVolume(volume);
		}

		[DevConsoleCommand("VolumeChangeMaster")]
		public static void DbgChangeMasterVolume(float volume)
		{
			FMODUnity.RuntimeManager.GetVCA(Constants.VcaMasterPath).setVolume(volume);
		}

		[DevConsoleCommand("VolumeChangeMusic")]
		public static void DbgChangeMusicVolume(float volume)
		{
			FMODUnity.RuntimeManager.GetVCA(Constants.VcaMusicPath).setVolume(volume);
		}

		[DevConsoleCommand("VolumeChangeSFX")]
		public static void DbgChangeSFXVolume(float volume)
		{
			FMODUnity.RuntimeManager.GetVCA(Constants.VcaSFXPath).setVolume(volume);
		}

		[DevConsoleCommand("VolumeChangeUI")]
		public static void DbgChangeUIVolume(float volume)
		{
			FMODUnity.RuntimeManager.GetVCA(Constants.VcaUIPath).setVolume(volume);
		}

		public void Deserialize(Framework.Save.ISerializedData serializedData)
		{
			// Data of any other type is ignored, leaving current levels unchanged.
			if (serializedData is SoundManagerSerialized soundManagerSerialized)
			{
				masterVca.setVolume(soundManagerSerialized.MasterVolume);
				musicVca.setVolume(soundManagerSerialized.MusicVolume);
				sfxVca.setVolume(soundManagerSerialized.SFXVolume);
				ambianceVca.setVolume(soundManagerSerialized.AmbianceVolume);
				uiVca.setVolume(soundManagerSerialized.UIVolume);
			}
		}
		/// <summary>
		/// Reads each live level from FMOD rather than the cached fields, so the snapshot includes
		/// changes made through the debug commands.
		/// </summary>
		public Framework.Save.ISerializedData Serialize()
		{
			SoundManagerSerialized serialized = new SoundManagerSerialized();
			// One out variable is reused, each read being copied into the payload before the next
			// overwrites it.
			float output;
			masterVca.getVolume(out output);
			serialized.MasterVolume = output;
			musicVca.getVolume(out output);
			serialized.MusicVolume = output;
			sfxVca.getVolume(out output);
			serialized.SFXVolume = output;
			ambianceVca.getVolume(out output);
			serialized.AmbianceVolume = output;
			uiVca.getVolume(out output);
			serialized.UIVolume = output;

			return serialized;
		}

		#endregion Events
		#endregion Methods
	}
}
