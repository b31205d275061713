/*
 * Picks a value interval by weight from the dictionary, then returns a random float inside that
 * interval, with x as minimum and y as maximum.
 */
using System.Collections.Generic;

using Framework;

using UnityEngine;

namespace Kingdom.Run.Stat.CustomizedStat
{
	public class WeightedRandomStat : CustomizedStat
	{
		[SerializeField]
		private Dictionary<Vector2, int> weightedRandomValues = new Dictionary<Vector2, int>();

		public override float GetStartValue()
		{
			Vector2 interval = weightedRandomValues.PickElementWithWeight();
			return Random.Range(interval.x, interval.y);
		}
	}
}
