/*
 * Base asset pairing a SoundParameter with a value; Trigger pushes Value to FMOD Studio as a
 * global parameter through SoundManager, and subclasses supply Value.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Kingdom.Application.Generic.Sound.Parameters
{
	//Inherit from this class to create a specific parameter class.
	public class SoundChangeParameterData : ScriptableObject
	{
		[SerializeField] private SoundParameter soundParameter;

		public SoundParameter SoundParameter { get => soundParameter; }
		public virtual float Value { get { return 0; } }

		public void Trigger()
		{
			// Skipped when no parameter is linked or its id is empty, since the id names the
			// global parameter to set.
			if (soundParameter != null && !string.IsNullOrEmpty(soundParameter.Id))
			{
				SoundManager.SetGlobalParameter(this);
			}
		}
	}
}
