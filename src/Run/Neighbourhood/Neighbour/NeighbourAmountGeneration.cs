namespace Kingdom.Run.Neighbourhood.Neighbour
{
	using UnityEngine;

	/// <summary>
	/// An amount of neighbour to generate
	/// </summary>
	public class NeighbourAmountGeneration
	{
		[SerializeField] private Neighbour neighbour = null;

		/// <summary>
		/// Defaults to 5 when not set in the asset.
		/// </summary>
		[SerializeField] private int amountToGenerate = 5;

		/// <summary>
		/// The neighbour to generate
		/// </summary>
		public Neighbour Neighbour => this.neighbour;

		/// <summary>
		/// The amount of this neighbour to generate
		/// </summary>
		public int AmountToGenerate => this.amountToGenerate;
	}
}
