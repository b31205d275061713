/*
 * A scoring table for a set of stats. Each stat's value, taken with or without bonuses, is looked
 * up in an ordered list of value intervals, and the score of the first matching interval is
 * returned. Init builds the set of scored stat ids from refStats and must run before GetStatScore,
 * which returns 0 for any stat outside that set. VillagerGenerationScore reads Stats to know which
 * of the villager's stats to pass in.
 */
namespace Kingdom.Run.Villager.GenerationScore
{
	using System.Collections.Generic;
	using Framework;
	using Sirenix.OdinInspector;
	using UnityEngine;

	[CreateAssetMenu(fileName = "Stat Score Settings 01", menuName = "Kingdom/Villager/Generation Score/Stat Score Settings")]
	public class StatScoreSettings : SerializedScriptableObject
	{
		//  ███████╗██╗███████╗██╗     ██████╗ ███████╗
		//  ██╔════╝██║██╔════╝██║     ██╔══██╗██╔════╝
		//  █████╗  ██║█████╗  ██║     ██║  ██║███████╗
		//  ██╔══╝  ██║██╔══╝  ██║     ██║  ██║╚════██║
		//  ██║     ██║███████╗███████╗██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝╚══════╝╚═════╝ ╚══════╝

		#region SERIALIZED

		[SerializeField, Tooltip("If true, we get the stat value with its bonuses (traits etc...), if false, we get only the flat value (without bonuses)")]
		private bool checkValueWithBonuses = true;

		/// <summary>
		/// Order matters: intervals may overlap, and the earliest one containing the value wins.
		/// </summary>
		[SerializeField] 
		private StatValueScore[] refStatValueScores = new StatValueScore[0];

		[SerializeField] 
		private Stat.Stat[] refStats = new Stat.Stat[0];
		

		#endregion


		//  ███╗   ███╗███████╗████████╗██╗  ██╗ ██████╗ ██████╗ ███████╗
		//  ████╗ ████║██╔════╝╚══██╔══╝██║  ██║██╔═══██╗██╔══██╗██╔════╝
		//  ██╔████╔██║█████╗     ██║   ███████║██║   ██║██║  ██║███████╗
		//  ██║╚██╔╝██║██╔══╝     ██║   ██╔══██║██║   ██║██║  ██║╚════██║
		//  ██║ ╚═╝ ██║███████╗   ██║   ██║  ██║╚██████╔╝██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝   ╚═╝   ╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝

		#region METHODS

		public int GetStatScore(Stat.Stat stat)
		{
			// A null stat, or one whose id is not among refStats, scores 0 without any interval
			// being checked.
			if (stat == null || !availableStats.Contains(stat.Id))
			{
				return 0;
			}
			
			scoreIndex = 0;

			while (scoreIndex < refStatValueScores.Length)
			{
				// Example: entries [0,5] worth 1 and [5,10] worth 3 give a value of 5 a score of
				// 1, because the first entry matches first; a value of 12 matches neither and
				// falls through to 0.
				if (refStatValueScores[scoreIndex].IsValueMatchingInterval(GetStatValueAccordingToSettings(stat)))
				{
					return refStatValueScores[scoreIndex].Score;
				}

				scoreIndex++;
			}

			return 0;
		}

		public float GetStatValueAccordingToSettings(Stat.Stat stat)
		{
			return checkValueWithBonuses ? stat.GetFinalValue() : stat.FlatValue;
		}

		public void Init()
		{
			if (availableStats == null)
			{
				availableStats = new HashSet<string>();
			}
			else
			{
				// Clearing rather than reallocating lets Init run again after refStats changes
				// without keeping stale ids.
				availableStats.Clear();
			}
			
			for (int i = 0; i < refStats.Length; i++)
			{
				if (!availableStats.Contains(refStats[i].Id))
				{
					availableStats.Add(refStats[i].Id);
				}
			}
		}

		#region STATIC
		#endregion

		#region CLASS & STRUCT
		#endregion

		#region INHERITED

		#endregion

		#region ABSTRACT
		#endregion

		#region VIRTUAL
		#endregion

		#region EVENTS
		#endregion

		#region COROUTINES
		#endregion

		#region ENUMERATORS
		#endregion

		#endregion

		//  ██████╗ ██████╗  ██████╗ ██████╗ ███████╗██████╗ ████████╗██╗███████╗███████╗
		//  ██╔══██╗██╔══██╗██╔═══██╗██╔══██╗██╔════╝██╔══██╗╚══██╔══╝██║██╔════╝██╔════╝
		//  ██████╔╝██████╔╝██║   ██║██████╔╝█████╗  ██████╔╝   ██║   ██║█████╗  ███████╗
		//  ██╔═══╝ ██╔══██╗██║   ██║██╔═══╝ ██╔══╝  ██╔══██╗   ██║   ██║██╔══╝  ╚════██║
		//  ██║     ██║  ██║╚██████╔╝██║     ███████╗██║  ██║   ██║   ██║███████╗███████║
		//  ╚═╝     ╚═╝  ╚═╝ ╚═════╝ ╚═╝     ╚══════╝╚═╝  ╚═╝   ╚═╝   ╚═╝╚══════╝╚══════╝

		#region PROPERTIES

		public Stat.Stat[] Stats => refStats;

		#endregion

		private int scoreIndex;
		private HashSet<string> availableStats = new HashSet<string>();
	}
}
