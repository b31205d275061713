/*
 * Pairs a trait quality with the score it is worth; TraitScoreSettings.Init loads these into its
 * quality-to-score lookup and keeps the first entry for each quality.
 */
namespace Kingdom.Run.Villager.GenerationScore
{
	using UnityEngine;

	public class TraitQualityScore
	{
		//  ███████╗██╗███████╗██╗     ██████╗ ███████╗
		//  ██╔════╝██║██╔════╝██║     ██╔══██╗██╔════╝
		//  █████╗  ██║█████╗  ██║     ██║  ██║███████╗
		//  ██╔══╝  ██║██╔══╝  ██║     ██║  ██║╚════██║
		//  ██║     ██║███████╗███████╗██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝╚══════╝╚═════╝ ╚══════╝

		#region SERIALIZED

		[SerializeField]
		private Trait.Trait.EnumQuality quality;
		
		[SerializeField]
		private int score;

		#endregion

		#region PROPERTIES

		public Trait.Trait.EnumQuality Quality => quality;

		public int Score => score;

		#endregion
	}
}
