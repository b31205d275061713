/*
 * Configuration asset listing which neighbour assets to generate and how many of each, exposed
 * read-only through Neighbours.
 */
namespace Kingdom.Run.Neighbourhood.Neighbour
{
    using System.Collections.Generic;
	using UnityEngine;
	using Kingdom.Run.Villager;
	using Kingdom.Run.Stat;
	using TPLib;
	using Sirenix.OdinInspector;

	[CreateAssetMenu(fileName = "Neighbour Generation Settings", menuName = "Kingdom/Neighbourhood/Neighbour/New Neighbour Generation Settings", order = 0)]
	public class NeighbourGenerationSettings : SerializedScriptableObject
	{
		/// <summary>
		/// Filled in through the asset; null until assigned.
		/// </summary>
		[SerializeField] private List<NeighbourAmountGeneration> neighbours = null;

		public List<NeighbourAmountGeneration> Neighbours => this.neighbours;
	}
}
