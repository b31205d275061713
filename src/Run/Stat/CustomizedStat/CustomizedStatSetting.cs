/*
 * Per-stat entry for CustomizedStatGroupWithPointsPool: pick weight, the minimum start value in x
 * and the maximum it may be raised to in y, and the stat receiving it.
 */
using UnityEngine;

namespace Kingdom.Run.Stat.CustomizedStat
{
	public class CustomizedStatSetting
	{
		[SerializeField]
		private int weight = 1;
		[SerializeField]
		private Vector2Int minMaxValue = new Vector2Int(2, 8);
		[SerializeField]
		private SpecifiedStartValueStat specifiedStat = new SpecifiedStartValueStat();

		public int Weight
		{
			get
			{
				return weight;
			}
		}
		public Vector2Int MinMaxValue
		{
			get
			{
				return minMaxValue;
			}
		}
		public SpecifiedStartValueStat SpecifiedStat
		{
			get
			{
				return specifiedStat;
			}
		}
	}
}
