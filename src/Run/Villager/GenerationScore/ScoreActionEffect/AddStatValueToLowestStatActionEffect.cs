/*
 * Raises the flat value of the lowest listed stats the villager has, ranking them by final or flat
 * value and adding a fixed amount to as many as statsNbToTarget allows.
 */
using System.Linq;

namespace Kingdom.Run.Villager.GenerationScore.ScoreActionEffect
{
	using System.Collections.Generic;
	using Stat;
	using UnityEngine;

	public class AddStatValueToLowestStatActionEffect : GenerationScoreActionEffect
	{
		[SerializeField]
		private Stat[] refTargetedStat = new Stat[0];
		
		[SerializeField, Tooltip("Value added to the flat value (without bonuses) of the stat")]
		private int flatValueToAdd = 5;
		
		[SerializeField, Tooltip("If true, we get the stat value with its bonuses (traits etc...), if false, we get only the flat value (without bonuses)")]
		private bool checkValueWithBonuses = false;
		
		[SerializeField]
		private int statsNbToTarget = 2;
		
		protected override void TriggerEffect(Villager targetedVillager)
		{
			List<Stat> availableStats = new List<Stat>();

			Stat stat;
			
			for (int i = 0; i < refTargetedStat.Length; i++)
			{
				stat = targetedVillager.StatsOwner.GetStatById(refTargetedStat[i].Id);

				if (stat != null)
				{
					availableStats.Add(stat);
				}
			}

			// OrderBy sorts ascending and keeps listed order among equal values; with flat values
			// 4, 2 and 7, two targets and the default 5, the 2 becomes 7 and the 4 becomes 9.
			if (checkValueWithBonuses)
			{
				availableStats = availableStats.OrderBy(stat => stat.GetFinalValue()).ToList();
			}
			else
			{
				availableStats = availableStats.OrderBy(stat => stat.FlatValue).ToList();
			}
			
			if (availableStats.Count > 0)
			{
				// With fewer available stats than statsNbToTarget, all of them are raised; a count
				// of zero or below raises none.
				for (int i = 0; i < statsNbToTarget && i < availableStats.Count; i++)
				{
					availableStats[i].SetFlatValue(availableStats[i].FlatValue + flatValueToAdd);
				}
			}
		}
	}
}
