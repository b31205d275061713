/*
 * Scores a newly generated villager and applies the effects tied to the resulting score. Init
 * prepares the stat, trait and result-action settings. When no saved data is given, Reset then
 * zeroes the score, adds up stat scores from every stat settings asset and trait scores from the
 * trait settings, and applies the effects of the first result action whose condition the total
 * meets. Villager must be assigned before Init in that case, since the computation reads its
 * stats, traits and id.
 */
namespace Kingdom.Run.Villager.GenerationScore
{
	using System;
	using System.Text;
	using Framework;
	using TPLib.Log;
	using Framework.Save;
	using Sirenix.OdinInspector;
	using Stat;
	using Trait;
	using UnityEngine;
	using Random = UnityEngine.Random;

	[CreateAssetMenu(fileName = "Villager Generation Score 01", menuName = "Kingdom/Villager/Generation Score/Villager Generation Score")]
	public class VillagerGenerationScore : Framework.Owner
	{
		//  ███████╗██╗███████╗██╗     ██████╗ ███████╗
		//  ██╔════╝██║██╔════╝██║     ██╔══██╗██╔════╝
		//  █████╗  ██║█████╗  ██║     ██║  ██║███████╗
		//  ██╔══╝  ██║██╔══╝  ██║     ██║  ██║╚════██║
		//  ██║     ██║███████╗███████╗██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝╚══════╝╚═════╝ ╚══════╝

		#region SERIALIZED

		[SerializeField]
		private StatScoreSettings[] refStatScoreSettings = new StatScoreSettings[0];

		[SerializeField] 
		private TraitScoreSettings refTraitScoreSettings;

		[SerializeField]
		private GenerationScoreResultAction[] refScoreResultActions = new GenerationScoreResultAction[0];
		
		

		#endregion

		/// <summary>
		/// Running total built by ComputeStatsScore and ComputeTraitsScore; only Reset sets it back
		/// to 0.
		/// </summary>
		private int currentScore = 0;

		//  ███╗   ███╗███████╗████████╗██╗  ██╗ ██████╗ ██████╗ ███████╗
		//  ████╗ ████║██╔════╝╚══██╔══╝██║  ██║██╔═══██╗██╔══██╗██╔════╝
		//  ██╔████╔██║█████╗     ██║   ███████║██║   ██║██║  ██║███████╗
		//  ██║╚██╔╝██║██╔══╝     ██║   ██╔══██║██║   ██║██║  ██║╚════██║
		//  ██║ ╚═╝ ██║███████╗   ██║   ██║  ██║╚██████╔╝██████╔╝███████║
		//  ╚═╝     ╚═╝╚══════╝   ╚═╝   ╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝

		#region METHODS

		public override void Copy(Owner ownerToCopy)
		{
			base.Copy(ownerToCopy);

			VillagerGenerationScore copy = ownerToCopy as VillagerGenerationScore;

			// The settings arrays and assets are shared by reference with the copied owner, not
			// duplicated.
			refStatScoreSettings = copy.refStatScoreSettings;
			refTraitScoreSettings = copy.refTraitScoreSettings;
			refScoreResultActions = copy.refScoreResultActions;
		}

		public override void Init(ISerializedData serializedData = null)
		{
			base.Init();

			InitStatScoreSettings();
			// refTraitScoreSettings must be assigned, since it is called without a null check.
			refTraitScoreSettings.Init();
			InitResultActions();

			// With saved data Reset is skipped, so no score is computed and no effect is applied
			// on load.
			if (serializedData == null)
			{
				Reset();
			}
		}

		protected void ApplyScoreResultAction()
		{
			// Array order decides priority: when two actions both match a score, only the earlier
			// one applies its effects, because the loop returns after the first match.
			for (int i = 0; i < refScoreResultActions.Length; i++)
			{
				if (refScoreResultActions[i].IsScoreMatchingCondition(currentScore))
				{
					refScoreResultActions[i].ApplyEffects(Villager);
					
					return;
				}
			}
		}

		protected void ComputeScore()
		{
			Log(Villager.Id + " generation score computation");
			
			ComputeStatsScore();
			ComputeTraitsScore();
		}

		protected void ComputeStatsScore()
		{
			if (refStatScoreSettings == null || refStatScoreSettings.Length == 0)
			{
				return;
			}
			
			Stat stat;

			int curStatScore;
			
			StatScoreSettings currentScoreSettings;

			System.Text.StringBuilder builder = new StringBuilder();
			
			for (int i = 0; i < refStatScoreSettings.Length; i++)
			{
				currentScoreSettings = refStatScoreSettings[i];
				
				builder.Clear();

				// A stat listed in two settings assets is scored once by each, and both scores add
				// to the total.
				for (int j = 0; j < currentScoreSettings.Stats.Length; j++)
				{
					stat = Villager.StatsOwner.GetStatById(currentScoreSettings.Stats[j].Id);

					if (stat != null)
					{
						curStatScore = currentScoreSettings.GetStatScore(stat);
						
						currentScore += curStatScore;
						
						// Each line logs the stat id, the value used, its points and the running
						// total, e.g. a stat worth 2 points on a total of 5 logs 7 as the score.
						builder.AppendLine(string.Format("{0}, {1} -> {2} pts, score pts: {3}", stat.Id, currentScoreSettings.GetStatValueAccordingToSettings(stat), curStatScore, currentScore));
					}
					else
					{
						// A listed stat the villager lacks is logged as an error and adds nothing.
						Log("Stat " + currentScoreSettings.Stats[j].Id + " wasn't found in " + Villager.Id + " !", CLogLevel.ERROR);
					}
				}
				
				Log(builder.ToString());
			}
		}

		protected void ComputeTraitsScore()
		{
			int curTraitScore;
			
			StringBuilder builder = new StringBuilder();
			
			foreach (var currentTraitInstance in Villager.TraitsOwner.Traits.Values)
			{
				curTraitScore = refTraitScoreSettings.GetTraitScore(currentTraitInstance);

				currentScore += curTraitScore;
				
				builder.AppendLine(string.Format("{0} -> {1} pts, score pts: {2}", currentTraitInstance.Id, curTraitScore, currentScore));
			}
			
			Log(builder.ToString());
		}

		protected void InitStatScoreSettings()
		{
			if (refStatScoreSettings == null || refStatScoreSettings.Length == 0)
			{
				return;
			}
			
			for (int i = 0; i < refStatScoreSettings.Length; i++)
			{
				refStatScoreSettings[i].Init();
			}
		}

		protected void InitResultActions()
		{
			if (refScoreResultActions == null || refScoreResultActions.Length == 0)
			{
				return;
			}
			
			for (int i = 0; i < refScoreResultActions.Length; i++)
			{
				// Each result action asset is pointed at this score so its ApplyEffects can log
				// through it.
				refScoreResultActions[i].Init(this);
			}
		}
		
		public void Reset()
		{
			currentScore = 0;

			// Effects run only once the whole score is known; a later Reset scores the villager
			// again, including any stat or trait changes those effects made.
			ComputeScore();
			ApplyScoreResultAction();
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

		public Villager Villager { get; set; }

		#endregion
	}
}
