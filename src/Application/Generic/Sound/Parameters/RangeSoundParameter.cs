/*
 * Sound parameter asset whose Range vector holds a minimum in x and a maximum in y, as
 * RangeChangeParameterData reads them.
 */
using UnityEngine;

namespace Kingdom.Application.Generic.Sound.Parameters
{
	[CreateAssetMenu(fileName = "RangeSoundParameter", menuName = "Kingdom/Sound/RangeParameter", order = 0)]
	public class RangeSoundParameter : SoundParameter
	{
		[SerializeField] private Vector2 range;

		public Vector2 Range
		{
			get
			{
				return range;
			}
		}
	}
}
