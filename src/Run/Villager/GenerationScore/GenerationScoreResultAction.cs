/*
 * A configurable asset pairing a score condition with a list of effects applied to a villager.
 * VillagerGenerationScore links itself in through Init and tests its computed score with
 * IsScoreMatchingCondition. On the first match it calls ApplyEffects, which logs through the
 * linked score and lets each effect roll its own trigger chance.
 */
namespace Kingdom.Run.Villager.GenerationScore
{
	using System;
	using Framework;
	using Framework.Save;
	using ScoreActionEffect;
	using Sirenix.OdinInspector;
	using UnityEngine;

	[CreateAssetMenu(fileName = "Score Result Action 01", menuName = "Kingdom/Villager/Generation Score/Score Result Action")]
	public class GenerationScoreResultAction : SerializedScriptableObject
	{
		//  ███████╗██╗███████╗██╗     ██████╗ ███████╗
		//  ██╔════╝██║██╔════╝██║     ██╔══██╗██╔════╝
		//  █████╗  ██║█████╗  ██║     ██║  ██║███████╗
		//  ██╔══╝  ██║██╔══╝  ██║     ██║  ██║╚════██║
		//  ██║     ██║███████╗███████╗██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝╚══════╝╚═════╝ ╚══════╝

		#region SERIALIZED

		[SerializeField]
		private string id;
		
		/// <summary>
		/// Together with comparisonValue this selects the test GenericComparison runs on the score;
		/// the defaults are GREATER_OR_EGAL and 0.
		/// </summary>
		[SerializeField] 
		private TPHelpers.E_GenericComparison comparisonType = TPHelpers.E_GenericComparison.GREATER_OR_EGAL;

		[SerializeField]	
		private int comparisonValue = 0;

		/// <summary>
		/// Run in array order; each effect decides on its own whether it fires, so one call may
		/// trigger all, some or none of them.
		/// </summary>
		[SerializeField]
		private GenerationScoreActionEffect[] effects = new GenerationScoreActionEffect[0];
		

		#endregion


		//  ███╗   ███╗███████╗████████╗██╗  ██╗ ██████╗ ██████╗ ███████╗
		//  ████╗ ████║██╔════╝╚══██╔══╝██║  ██║██╔═══██╗██╔══██╗██╔════╝
		//  ██╔████╔██║█████╗     ██║   ███████║██║   ██║██║  ██║███████╗
		//  ██║╚██╔╝██║██╔══╝     ██║   ██╔══██║██║   ██║██║  ██║╚════██║
		//  ██║ ╚═╝ ██║███████╗   ██║   ██║  ██║╚██████╔╝██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝   ╚═╝   ╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝

		#region METHODS

		public bool IsScoreMatchingCondition(int score)
		{
			return score.GenericComparison(comparisonValue, comparisonType);
		}

		public void ApplyEffects(Villager targetedVillager)
		{
			// LinkedGenerationScore has to be set through Init before this call, since the log
			// goes through it.
			LinkedGenerationScore.Log("Applying score action: " + id + " to " + targetedVillager.Id);
			
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i].TryTriggeringEffect(targetedVillager);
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

		public VillagerGenerationScore LinkedGenerationScore { get; protected set; }

		#endregion


		#region METHODS

		/// <summary>
		/// The asset keeps only the latest score passed here, so when several scores share this
		/// asset, logging goes through whichever one called Init last.
		/// </summary>
		public void Init(VillagerGenerationScore villagerGenerationScore)
		{
			LinkedGenerationScore = villagerGenerationScore;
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
	}
}
