/*
 * Serialized settings for one draw round in CustomizedStatGroup: chance per attempt, number of
 * attempts, and the interval picked values come from.
 */
using System;

using UnityEngine;

namespace Kingdom.Run.Stat.CustomizedStat
{
	[Serializable]
	public class CustomizedStatGroupPickSettings
	{
		[SerializeField]
		private float chancesToPick = 1;
		[SerializeField]
		private int nbToPick = 1;
		[SerializeField]
		private Vector2 valueInterval = new Vector2(0, 100);

		public float ChancesToPick
		{
			get
			{
				return chancesToPick;
			}
		}
		public int NbToPick
		{
			get
			{
				return nbToPick;
			}
		}
		public Vector2 ValueInterval
		{
			get
			{
				return valueInterval;
			}
		}
	}
}
