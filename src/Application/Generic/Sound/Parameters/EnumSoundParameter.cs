/*
 * Sound parameter asset holding an ordered list of labels; EnumChangeParameterData sends a label's
 * index in this list as the value.
 */
using UnityEngine;

namespace Kingdom.Application.Generic.Sound.Parameters
{
	[CreateAssetMenu(fileName = "EnumSoundParameter", menuName = "Kingdom/Sound/EnumParameter", order = 0)]
	public class EnumSoundParameter : SoundParameter
	{
		[SerializeField] private string[] parameterValues;

		public string[] ParameterValues
		{
			get
			{
				return parameterValues;
			}
		}
	}
}
