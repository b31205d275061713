/*
 * Starts the stat at a value assigned from outside, as the group Init methods do.
 */
using System;

namespace Kingdom.Run.Stat.CustomizedStat
{
	[Serializable]
	public class SpecifiedStartValueStat : CustomizedStat
	{
		public float StartValue { get; set; }

		public override float GetStartValue()
		{
			return StartValue;
		}
	}
}
