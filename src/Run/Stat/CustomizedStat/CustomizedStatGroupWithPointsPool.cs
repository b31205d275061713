/*
 * Distributes a random points pool across weighted stats. Init sets every stat to its minimum and
 * subtracts those minimums from the pool, then spends the remaining points one at a time on
 * weighted picks, retiring a stat when it reaches its cap.
 */
using System;
using System.Collections.Generic;

using Framework;

using UnityEngine;

namespace Kingdom.Run.Stat.CustomizedStat
{
	[Serializable]
	public class CustomizedStatGroupWithPointsPool
	{
		[SerializeField]
		private Vector2Int pointsPoolRange = new Vector2Int(20, 22);
		[SerializeField]
		private CustomizedStatSetting[] customizedStats = new CustomizedStatSetting[0];
		private Dictionary<CustomizedStatSetting, int> dicoStats = new Dictionary<CustomizedStatSetting, int>();

		public SpecifiedStartValueStat[] CustomizedStats { get; protected set; }

		public void Init()
		{
			int points = TPHelpers.RandomIntInRange(pointsPoolRange, false);

			var customizedStatsList = new List<SpecifiedStartValueStat>();

			if(dicoStats == null)
			{
				dicoStats = new Dictionary<CustomizedStatSetting, int>();
			}
			else
			{
				dicoStats.Clear();
			}

			if(customizedStats.Length == 0)
			{
				CustomizedStats = new SpecifiedStartValueStat[0];
				return;
			}

			for(int i = 0; i < customizedStats.Length; i++)
			{
				customizedStatsList.Add(customizedStats[i].SpecifiedStat);
				// A stat whose minimum is already at a cap is never picked.
				if(customizedStats[i].MinMaxValue.x < customizedStats[i].MinMaxValue.y && customizedStats[i].MinMaxValue.x < customizedStats[i].SpecifiedStat.Stat.Boundaries.y)
					dicoStats.Add(customizedStats[i], customizedStats[i].Weight);
				customizedStats[i].SpecifiedStat.StartValue = customizedStats[i].MinMaxValue.x;
				// Example: a pool of 20 with three stats of minimum 2 leaves 14 points; if the
				// minimums exceed the pool, points goes negative and no extra points are given.
				points -= customizedStats[i].MinMaxValue.x;
			}

			for(int i = 0; i < points; i++)
			{
				CustomizedStatSetting pickedStatWithWeight = dicoStats.PickElementWithWeight();

				// A null pick ends distribution; any remaining points are dropped.
				if(pickedStatWithWeight == null)
					break;

				SpecifiedStartValueStat pickedStat = pickedStatWithWeight.SpecifiedStat;
				pickedStat.StartValue++;

				// A stat stops being picked at the stat's upper boundary or the setting's maximum,
				// whichever comes first.
				if(pickedStat.StartValue >= pickedStat.Stat.Boundaries.y || pickedStat.StartValue >= pickedStatWithWeight.MinMaxValue.y)
					dicoStats.Remove(pickedStatWithWeight);
			}

			// Stats left out of the pick pool keep their minimum start value.
			CustomizedStats = customizedStatsList.ToArray();
		}
	}
}
