/*
 * Base for a serialized stat reference whose starting value each subclass computes.
 */
using UnityEngine;

namespace Kingdom.Run.Stat.CustomizedStat
{
	public abstract class CustomizedStat
	{
		[SerializeField]
		private Stat stat;

		public abstract float GetStartValue();
		public Stat Stat
		{
			get
			{
				return stat;
			}
		}
	}
}
