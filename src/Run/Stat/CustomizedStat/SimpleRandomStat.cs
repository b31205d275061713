/*
 * Starts the stat at a random float between the configured bounds, inclusive, defaulting to 2 to
 * 8.
 */
using UnityEngine;

namespace Kingdom.Run.Stat.CustomizedStat
{
	public class SimpleRandomStat : CustomizedStat
	{
		[SerializeField]
		private Vector2 overrideStartValue = new Vector2(2f, 8f);

		public override float GetStartValue()
		{
			return Random.Range(overrideStartValue.x, overrideStartValue.y);
		}
	}
}
