/*
 * One row of a stat scoring table: an inclusive value interval, with x as the lower bound and y as
 * the upper, and the score it awards.
 */
namespace Kingdom.Run.Villager.GenerationScore
{
	using UnityEngine;

	public class StatValueScore
	{
		//  ███████╗██╗███████╗██╗     ██████╗ ███████╗
		//  ██╔════╝██║██╔════╝██║     ██╔══██╗██╔════╝
		//  █████╗  ██║█████╗  ██║     ██║  ██║███████╗
		//  ██╔══╝  ██║██╔══╝  ██║     ██║  ██║╚════██║
		//  ██║     ██║███████╗███████╗██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝╚══════╝╚═════╝ ╚══════╝

		#region SERIALIZED

		[SerializeField]
		private Vector2 valueInterval;
		
		[SerializeField]
		private int score;

		#endregion

		#region PROPERTIES

		public Vector2 ValueInterval => valueInterval;

		public int Score => score;

		#endregion

		#region METHODS

		public bool IsValueMatchingInterval(float valueToCheck)
		{
			// Both ends are inclusive, so (5, 10) matches 5 and 10; an interval with x above y
			// matches nothing.
			return valueToCheck >= ValueInterval.x && valueToCheck <= ValueInterval.y;
		}
		
		#endregion
	}
}
