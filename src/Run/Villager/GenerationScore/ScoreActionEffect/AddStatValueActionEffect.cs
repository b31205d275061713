/*
 * Raises one randomly chosen stat of the villager by a fixed flat amount, choosing only among the
 * listed stats the villager has whose flat value is above zero.
 */
namespace Kingdom.Run.Villager.GenerationScore.ScoreActionEffect
{
	using System.Collections.Generic;
	using Stat;
	using UnityEngine;

	public class AddStatValueActionEffect : GenerationScoreActionEffect
	{
		[SerializeField]
		private Stat[] refTargetedStat = new Stat[0];
		
		[SerializeField, Tooltip("Value added to the flat value (without bonuses) of the stat")]
		private int flatValueToAdd = 5;
		
		protected override void TriggerEffect(Villager targetedVillager)
		{
			List<Stat> availableStats = new List<Stat>();

			Stat stat;
			
			for (int i = 0; i < refTargetedStat.Length; i++)
			{
				stat = targetedVillager.StatsOwner.GetStatById(refTargetedStat[i].Id);

				// Example: listed stats with flat values 0 and 3 leave only the second as a
				// candidate, which goes from 3 to 8 with the default of 5.
				if (stat != null && stat.FlatValue > 0)
				{
					availableStats.Add(stat);
				}
			}

			if (availableStats.Count > 0)
			{
				Stat statRandomlySelected = availableStats.RandomElement();

				if (statRandomlySelected != null)
				{
					statRandomlySelected.SetFlatValue(statRandomlySelected.FlatValue + flatValueToAdd);
				}
			}
		}
	}
}
