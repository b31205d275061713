/*
 * Randomly assigns start values to a weighted set of stats. Init copies the configured stats into
 * a weight dictionary, then each pick setting draws stats by weight, gives each a random value
 * from its interval and removes it so it cannot be drawn again; every stat still undrawn ends at
 * zero.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Kingdom.Run.Stat.CustomizedStat
{
	[System.Serializable]
	public class CustomizedStatGroup
	{
		public class SpecifiedStatWithWeight
		{
			[SerializeField]
			private int weight = 1;
			[SerializeField]
			private SpecifiedStartValueStat specifiedStat = new SpecifiedStartValueStat();

			public int Weight
			{
				get
				{
					return weight;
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

		[SerializeField]
		private List<CustomizedStatGroupPickSettings> statsPickSettings = new List<CustomizedStatGroupPickSettings>();
		[SerializeField]
		private SpecifiedStatWithWeight[] customizedStatsWithWeight = new SpecifiedStatWithWeight[0];
		private Dictionary<SpecifiedStartValueStat, int> dicoStats = new Dictionary<SpecifiedStartValueStat, int>();

		public SpecifiedStartValueStat[] CustomizedStats { get; protected set; }

		public void Init()
		{
			var customizedStatsList = new List<SpecifiedStartValueStat>();

			if(dicoStats == null)
			{
				dicoStats = new Dictionary<SpecifiedStartValueStat, int>();
			}
			else
			{
				dicoStats.Clear();
			}

			for(int i = 0; i < customizedStatsWithWeight.Length; i++)
			{
				customizedStatsList.Add(customizedStatsWithWeight[i].SpecifiedStat);
				// Dictionary.Add throws on a duplicate key, so the same SpecifiedStartValueStat
				// instance must not appear twice.
				dicoStats.Add(customizedStatsWithWeight[i].SpecifiedStat, customizedStatsWithWeight[i].Weight);
			}

			for(int i = 0; i < statsPickSettings.Count; i++)
			{
				CustomizedStatGroupPickSettings pickSetting = statsPickSettings[i];

				if(pickSetting.ChancesToPick != 0)
				{
					// Each of the NbToPick attempts rolls separately; with ChancesToPick 0.5 and
					// NbToPick 2, zero, one or two stats get a value.
					for(int j = 0; j < pickSetting.NbToPick; j++)
					{
						if(Random.Range(0f, 1f) <= pickSetting.ChancesToPick)
						{
							SpecifiedStartValueStat stat = dicoStats.PickElementWithWeight();

							// A null pick is skipped without touching any stat.
							if(stat != null)
							{
								stat.StartValue = TPHelpers.RandomIntInRange(pickSetting.ValueInterval, false);
								dicoStats.Remove(stat);
							}
						}
					}
				}
			}

			foreach(SpecifiedStartValueStat stat in dicoStats.Keys)
			{
				stat.StartValue = 0;
			}

			// The array holds the same instances as the serialized entries, so their StartValue
			// reflects this Init.
			CustomizedStats = customizedStatsList.ToArray();
		}
	}
}
