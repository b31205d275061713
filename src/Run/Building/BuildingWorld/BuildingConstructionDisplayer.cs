/*
 * At Start, sets the displayed object to its configured start state and copies the building-keyed
 * show states into a dictionary keyed by building id. It also subscribes DisplayRenderer to the
 * construction event of each matching town building, looked up by that id.
 */
using System.Collections.Generic;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
	public class BuildingConstructionDisplayer : SerializedMonoBehaviour
	{
		[SerializeField] private GameObject objectToDisplay;
		[SerializeField] private bool stateAtStart;
		[SerializeField] private Dictionary<Building, bool> constructionShowingStates;
		private Dictionary<string, bool> constructionShowingStatesIds;

		private void Start()
		{
			objectToDisplay.gameObject.SetActive(stateAtStart);
			if (constructionShowingStates != null)
			{
				constructionShowingStatesIds = new Dictionary<string, bool>();
				foreach (var building in constructionShowingStates.Keys)
				{
					// Dictionary.Add throws if two configured buildings share an Id.
					constructionShowingStatesIds.Add(building.Id, constructionShowingStates[building]);
					TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(building.Id).OnBuildingConstruction += DisplayRenderer;
				}
			}
		}

		private void DisplayRenderer()
		{
		}
	}
}
