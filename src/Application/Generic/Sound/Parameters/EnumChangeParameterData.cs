/*
 * Turns a chosen label into the value of an enum sound parameter: the value sent is the label's
 * index in the linked EnumSoundParameter's list, so with values {"Day","Night"} and value "Night",
 * Value is 1.
 */
using UnityEngine;

namespace Kingdom.Application.Generic.Sound.Parameters
{
	[CreateAssetMenu(fileName = "MusicParameterModification", menuName = "Kingdom/Sound/MusicChangeParameter", order = 0)]
	public class EnumChangeParameterData : SoundChangeParameterData
	{
		[SerializeField] private string value;

		public override float Value
		{
			get
			{
				string[] parameterValues = GetParameterValues();

				for (int i = 0; i < parameterValues.Length; i++)
				{
					if (parameterValues[i] == value)
					{
						return (float)i;
					}
				}

				// An unmatched label falls back to 0, as does a missing or non-enum parameter,
				// whose one-entry fallback list can only yield index 0.
				return 0f;
			}
		}

		private string[] GetParameterValues()
		{
			if (SoundParameter != null)
			{

				if (SoundParameter is EnumSoundParameter enumSoundParameter)
				{
					return enumSoundParameter.ParameterValues;
				}
			}

			return new string[] { "None" };
		}
	}
}
