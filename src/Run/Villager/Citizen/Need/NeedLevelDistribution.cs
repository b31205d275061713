/*
 * Picks a citizen's next need from level-banded lists. GetNeedForCitizen finds the band for the
 * citizen's next level and prefers a random need whose resource the town already produces. Failing
 * that, it falls back to needs from buildings already in the timelines, then to those nearest
 * ahead. The helpers read the citizen from the currentCitizen field, which GetNeedForCitizen sets
 * first, so they only work when called from it.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Need
{
	[CreateAssetMenu(fileName = "NeedLevelDistribution 01", menuName = "Kingdom/Need/NeedLevelDistribution", order = 0)]
	public class NeedLevelDistribution : SerializedScriptableObject
	{
		/// <summary>
		/// A band of citizen levels, x to y inclusive, with the needs that can be drawn in it.
		/// </summary>
		[Serializable]
		public class NeedLevel
		{
			[SerializeField]
			private Vector2Int levelNeeded;

			[SerializeField]
			private List<QuantifiedNeed> need;

			public Vector2Int LevelNeeded => levelNeeded;

			public List<QuantifiedNeed> Need => need;
		}

		[SerializeField]
		private NeedLevel[] needLevels;

		public NeedLevel[] NeedLevels => needLevels;
		/// <summary>
		/// Scratch state kept on the asset between calls; GetNeedFromResourceId also writes
		/// tempNeed.
		/// </summary>
		private QuantifiedNeed tempNeed;
		private List<int> tempNeedsIndexes;
		private int tempIndex;
		private Citizen currentCitizen;

		public void Init()
		{
		}

		/// <summary>
		/// Uses the first band that holds CurrentLevel + 1: at level 2, a band (3,5) matches and a
		/// band (1,2) does not. Returns null when no band matches or the band is empty.
		/// </summary>
		public QuantifiedNeed GetNeedForCitizen(Citizen citizen)
		{
			currentCitizen = citizen;
			for (var i = 0; i < needLevels.Length; i++)
			{
				if (citizen.CurrentLevel + 1 < needLevels[i].LevelNeeded.x
				    || citizen.CurrentLevel + 1 > needLevels[i].LevelNeeded.y)
					continue;

				if (needLevels[i].Need.Count == 0)
				{
					citizen.Log($"NeedLevelDistribution {needLevels[i].LevelNeeded.x}-{needLevels[i].LevelNeeded.y} is empty!", CLogLevel.ERROR);
					return null;
				}

				// A lone need is returned without the produced or already-held checks.
				if (needLevels[i].Need.Count == 1)
				{
					currentCitizen.Log($"GetNewNeedForCitizen {currentCitizen.Villager.Identity.FirstName} get the only need in the list");
					return needLevels[i].Need[0];
				}

				// Draws indexes without replacement, so each need is tried once in random order
				// before the fallback.
				tempNeedsIndexes = new List<int>();
				for (var j = 0; j < needLevels[i].Need.Count; j++)
					tempNeedsIndexes.Add(j);

				//We need to check for all the needs
				while (tempNeedsIndexes.Count > 0)
				{
					tempIndex = UnityEngine.Random.Range(0, tempNeedsIndexes.Count);
					tempNeed = TryGettingNeed(needLevels[i].Need[tempNeedsIndexes[tempIndex]]);
					if (tempNeed != null)
					{
						currentCitizen.Log($"GetNewNeedForCitizen {currentCitizen.Villager.Identity.FirstName} get produced {needLevels[i].Need[tempNeedsIndexes[tempIndex]].Need.ResourceNeeded.NameLocaKey} for it's new need");
						return tempNeed;
					}

					tempNeedsIndexes.RemoveAt(tempIndex);
				}

				return GetRandomAvailableLockedNeed(needLevels[i].Need);
			}

			return null;
		}

		/// <summary>
		/// Returns the first need across all bands whose resource id matches, skipping null
		/// entries, or null if there is none.
		/// </summary>
		public QuantifiedNeed GetNeedFromResourceId(string resourceId)
		{
			for (var i = 0; i < needLevels.Length; i++)
			{
				for (var j = 0; j < needLevels[i].Need.Count; j++)
				{
					tempNeed = needLevels[i].Need[j];
					if (tempNeed != null && tempNeed.Need.ResourceNeeded.Id == resourceId)
						return tempNeed;
				}
			}

			return null;
		}

		/// <summary>
		/// A need is accepted only if the town already produces its resource and the citizen does
		/// not hold it yet.
		/// </summary>
		private QuantifiedNeed TryGettingNeed(QuantifiedNeed need)
		{
			if (TPSingleton<TownManager>.Instance.ResourcesOwner.HasResourceProduced(need.Need.ResourceNeeded.Id)
			    && !currentCitizen.NeedOwner.HasNeed(need))
				return need;

			return null;
		}

		/// <summary>
		/// Checks buildings below each timeline's next index for production effects of a listed
		/// resource that the town does not produce yet and the citizen does not hold. A need is
		/// added once per matching effect, so a resource made by several buildings is more likely
		/// in the random pick.
		/// </summary>
		private QuantifiedNeed GetRandomAvailableLockedNeed(List<QuantifiedNeed> needList)
		{
			var availableTypesOf = new List<QuantifiedNeed>();

			currentCitizen.Log($"GetNewNeedForCitizen {currentCitizen.Villager.Identity.FirstName} check available locked needs");
			for (var b = 0; b < TPSingleton<TownManager>.Instance.BuildingOwner.BuildingsTimelines.Length; b++)
			{
				var timeline = TPSingleton<TownManager>.Instance.BuildingOwner.BuildingsTimelines[b];
				for (var i = 0; i < timeline.GetNextBuildingIndex(); i++)
				{
					var effects = timeline.Buildings[i]
						.BuildingEffects
						.ProductionsEffects
						?.ResourceProduction
						?.ProduceEffect
						?.ResourcesProduce;

					if (effects == null
					    || effects.Length == 0)
						continue;

					for (var j = 0; j < effects.Length; j++)
					{
						for (var k = 0; k < needList.Count; k++)
						{
							if (effects[j].BaseResource.Resource.Id == needList[k].Need.ResourceNeeded.Id
							    && !TPSingleton<TownManager>.Instance.ResourcesOwner.HasResourceProduced(needList[k].Need.ResourceNeeded.Id)
							    && !currentCitizen.NeedOwner.HasNeed(needList[k]))
							{
								currentCitizen.Log($"GetNewNeedForCitizen {currentCitizen.Villager.Identity.FirstName} add {needList[k].Need.ResourceNeeded.NameLocaKey} to the new need pool");
								availableTypesOf.Add(needList[k]);
							}
						}
					}
				}
			}

			if (availableTypesOf.Count == 0)
			{
				currentCitizen.Log($"GetNewNeedForCitizen {currentCitizen.Villager.Identity.FirstName} has it's new need pool empty using only (nearly) available buildings, so check the nearests needs in the timelines");
				availableTypesOf = GetLockedNeedsWithShortestTimelineDistance(needList);
			}

			if (availableTypesOf.Count == 0)
				return null;

			return availableTypesOf[UnityEngine.Random.Range(0, availableTypesOf.Count)];
		}
		
		/// <summary>
		/// Checks buildings from each timeline's next index on and keeps only needs at the smallest
		/// distance, i minus CurrentBuildingLevel, keeping ties; 99 is the starting bound. With
		/// CurrentBuildingLevel 2 and matches at i 3 and 5, only the need from i 3 stays. The log
		/// shows each distance plus one.
		/// </summary>
		private List<QuantifiedNeed> GetLockedNeedsWithShortestTimelineDistance(List<QuantifiedNeed> needList)
		{
			var shortestTimelineDistanceCheck = 99;
			var availableTypesOf = new List<QuantifiedNeed>();
		
			for (var b = 0; b < TPSingleton<TownManager>.Instance.BuildingOwner.BuildingsTimelines.Length; b++)
			{
				var timeline = TPSingleton<TownManager>.Instance.BuildingOwner.BuildingsTimelines[b];
				for (var i = timeline.GetNextBuildingIndex(); i < timeline.Buildings.Count; i++)
				{
					var effects = timeline.Buildings[i]
						.BuildingEffects
						.ProductionsEffects
						?.ResourceProduction
						?.ProduceEffect
						?.ResourcesProduce;

					if (effects == null
					    || effects.Length == 0)
						continue;

					for (var j = 0; j < effects.Length; j++)
					{
						for (var k = 0; k < needList.Count; k++)
						{
							if (effects[j].BaseResource.Resource.Id == needList[k].Need.ResourceNeeded.Id
							    && !TPSingleton<TownManager>.Instance.ResourcesOwner.HasResourceProduced(needList[k].Need.ResourceNeeded.Id)
							    && !currentCitizen.NeedOwner.HasNeed(needList[k]))
							{
								currentCitizen.Log($"GetNewNeedForCitizen {currentCitizen.Villager.Identity.FirstName} check {needList[k].Need.ResourceNeeded.NameLocaKey} with timeline distance {i - timeline.CurrentBuildingLevel + 1} for the new need pool");
								// A closer match drops everything found so far, and the check
								// below then adds it as the new nearest.
								if (i - timeline.CurrentBuildingLevel < shortestTimelineDistanceCheck)
								{
									availableTypesOf.Clear();
									shortestTimelineDistanceCheck = i - timeline.CurrentBuildingLevel;
								}

								if (i - timeline.CurrentBuildingLevel == shortestTimelineDistanceCheck)
								{
									availableTypesOf.Add(needList[k]);
								}
							}
						}
					}
				}
			}
		
			if (availableTypesOf.Count == 0)
			{
				currentCitizen.LogError($"GetNewNeedForCitizen {currentCitizen.Villager.Identity.FirstName} need list is empty !");
			}
			
			for (var i = 0; i < availableTypesOf.Count; i++)
			{
				currentCitizen.Log($"GetNewNeedForCitizen {currentCitizen.Villager.Identity.FirstName} add {availableTypesOf[i].Need.ResourceNeeded.NameLocaKey} with timeline distance {shortestTimelineDistanceCheck + 1} to the new need pool");
			}
			
			return availableTypesOf;
		}
	}
}
