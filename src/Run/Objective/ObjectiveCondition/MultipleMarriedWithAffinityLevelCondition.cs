/*
 * Counts qualifying weddings in an achievement stat held by AchievementManager instead of a local
 * field. The condition is met once that stat reaches the upper bound of the range the manager
 * returns for the linked achievement.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Kingdom.Run.Achievements;
	using Kingdom.Run.Villager;
	using static TPHelpers;
	using TPLib;
	using TPLib.Log;
	using UnityEngine;
	using Achievement = Kingdom.Run.Achievements.Achievement;



	/// <summary>
	/// Objective condition : When a weeding goes right for the target amount of times
	/// </summary>
	public class MultipleMarriedWithAffinityLevelCondition : MarriedWithAffinityLevelCondition
	{
		[SerializeField]
		private AchievementStat achievementStat;

		Vector2 achievementRange = Vector2.zero;

		public override void Init()
		{
			base.Init();

			// The range is read once at Init; only its y component is used, as the target count.
			achievementRange = TPSingleton<AchievementManager>.Instance.GetAchievementRange(LinkedObjective as Achievement);
		}
		protected override bool CheckConditionMet()
		{
			// Progress comes from the manager's stat, not from isValid, so the count does not
			// depend on this object's saved state.
			return TPSingleton<AchievementManager>.Instance.GetAchievementProgression(achievementStat) >= achievementRange.y;
		}

		protected override void CheckAffinity(Villager a, Villager b)
		{
			if (IsConditionMet) return;

			int affinityIndex = ThresholdsTable.GetValue(a.Family.MarriedCouple.CoupleAffinity.GetAffinity());
			isValid = GenericComparison(affinityIndex, TargetedAffinityLevel, Comparison);

			// Only weddings that pass the comparison add 1 to the stat and trigger an update;
			// failing weddings leave progress unchanged.
			if (isValid)
			{
				TPSingleton<AchievementManager>.Instance.IncreaseAchievementProgression(achievementStat, 1);

				LinkedObjective.Owner.Log($"Achievement/Objective {LinkedObjective.Id} : New weeding with an affinity index of {affinityIndex}, progression : " +
							  $"{TPSingleton<AchievementManager>.Instance.GetAchievementProgression(achievementStat)}/{achievementRange.y}");

				UpdateConditionProgress();
			}
		}
	}
}
