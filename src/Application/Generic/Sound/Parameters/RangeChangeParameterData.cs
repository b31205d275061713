/*
 * Sound-change asset that sends its stored float unchanged as Value; the helpers read the bounds
 * of a linked RangeSoundParameter from its Range vector.
 */
using UnityEngine;

namespace Kingdom.Application.Generic.Sound.Parameters
{
	[CreateAssetMenu(fileName = "MixParameterModification", menuName = "Kingdom/Sound/MixChangeParameter", order = 0)]
	public class RangeChangeParameterData : SoundChangeParameterData
	{		
		[SerializeField] private float value;

		/// <summary>
		/// Value between min and max of range
		/// </summary>
		public override float Value
		{
			get
			{
				return value;
			}
		}

		/// <summary>
		/// Range.x of a linked RangeSoundParameter is the minimum; a missing or other parameter
		/// type yields 0.
		/// </summary>
		private float GetMinValue()
		{
			if (SoundParameter != null)
			{

				if (SoundParameter is RangeSoundParameter roomSoundParameter)
				{
					return roomSoundParameter.Range.x;
				}
			}

			return 0f;
		}

		/// <summary>
		/// Range.y is the maximum, with the same fallback to 0.
		/// </summary>
		private float GetMaxValue()
		{
			if (SoundParameter != null)
			{

				if (SoundParameter is RangeSoundParameter roomSoundParameter)
				{
					return roomSoundParameter.Range.y;
				}
			}

			return 0f;
		}
	}
}
