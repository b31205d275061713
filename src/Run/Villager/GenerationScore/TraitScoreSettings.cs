/*
 * Scores a trait by its quality alone. Init turns the serialized quality rows into a dictionary
 * and GetTraitScore reads that dictionary, so Init has to run first or every lookup starts from an
 * empty dictionary.
 */
namespace Kingdom.Run.Villager.GenerationScore
{
	using System.Collections.Generic;
	using Framework;
	using Sirenix.OdinInspector;
	using UnityEngine;

	[CreateAssetMenu(fileName = "Trait Score Settings 01", menuName = "Kingdom/Villager/Generation Score/Trait Score Settings")]
	public class TraitScoreSettings : SerializedScriptableObject
	{
		//  ███████╗██╗███████╗██╗     ██████╗ ███████╗
		//  ██╔════╝██║██╔════╝██║     ██╔══██╗██╔════╝
		//  █████╗  ██║█████╗  ██║     ██║  ██║███████╗
		//  ██╔══╝  ██║██╔══╝  ██║     ██║  ██║╚════██║
		//  ██║     ██║███████╗███████╗██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝╚══════╝╚═════╝ ╚══════╝

		#region SERIALIZED

		[SerializeField] 
		private TraitQualityScore[] refTraitQualityScores = new TraitQualityScore[0];
		

		#endregion


		//  ███╗   ███╗███████╗████████╗██╗  ██╗ ██████╗ ██████╗ ███████╗
		//  ████╗ ████║██╔════╝╚══██╔══╝██║  ██║██╔═══██╗██╔══██╗██╔════╝
		//  ██╔████╔██║█████╗     ██║   ███████║██║   ██║██║  ██║███████╗
		//  ██║╚██╔╝██║██╔══╝     ██║   ██╔══██║██║   ██║██║  ██║╚════██║
		//  ██║ ╚═╝ ██║███████╗   ██║   ██║  ██║╚██████╔╝██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝   ╚═╝   ╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝

		#region METHODS
		
		public int GetTraitScore(Trait.Trait trait)
		{
			// Every quality a scored trait can have needs a row, since the dictionary indexer
			// throws KeyNotFoundException for a missing key; a null trait simply scores 0.
			return trait == null ? 0 : dicoQualityScore[trait.Quality];
		}

		public void Init()
		{
			if (dicoQualityScore == null)
			{
				dicoQualityScore = new Dictionary<Trait.Trait.EnumQuality, int>();
			}
			else
			{
				dicoQualityScore.Clear();
			}
			
			for (int i = 0; i < refTraitQualityScores.Length; i++)
			{
				// When two rows share a quality, only the first is kept, and a later duplicate is
				// skipped instead of making Add throw.
				if (!dicoQualityScore.ContainsKey(refTraitQualityScores[i].Quality))
				{
					dicoQualityScore.Add(refTraitQualityScores[i].Quality, refTraitQualityScores[i].Score);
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

		/// <summary>
		/// Keyed by quality and rebuilt in place by each Init.
		/// </summary>
		private Dictionary<Trait.Trait.EnumQuality, int> dicoQualityScore = new Dictionary<Trait.Trait.EnumQuality, int>();
	}
}
