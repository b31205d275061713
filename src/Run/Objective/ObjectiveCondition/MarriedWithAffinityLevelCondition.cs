/*
 * On each wedding, reads the couple's affinity, converts it to an integer level through
 * thresholdsTable, and compares that level with targetedAffinityLevel using the configured
 * comparison. Any wedding that passes completes the condition.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Kingdom.Run.Couple;
	using Kingdom.Run.Villager;
	using static TPHelpers;
	using TPLib;
	using TPLib.Log;
	using UnityEngine;

	/// <summary>
	/// Objective condition : When a wedding happens with a couple affinity level matching the targeted level
	/// </summary>
	public class MarriedWithAffinityLevelCondition : ObjectiveCondition
	{
		[SerializeField]
		private int targetedAffinityLevel = 0;

		[SerializeField]
		private E_GenericComparison comparison = E_GenericComparison.Equal;

		[SerializeField]
		private DataFloatToIntTable thresholdsTable;

		/// <summary>
		/// Protected, along with the read-only properties below, so subclasses can reuse the
		/// configuration in their own CheckAffinity.
		/// </summary>
		protected bool isValid;
		protected int TargetedAffinityLevel => targetedAffinityLevel;
		protected DataFloatToIntTable ThresholdsTable => thresholdsTable;
		protected E_GenericComparison Comparison => comparison;

		protected override bool CheckConditionMet()
		{
			return isValid;
		}

		protected override void RegisterEvents()
		{
			MarriedCouple.OnVillagersMarried += CheckAffinity;
		}

		protected override void UnregisterEvents()
		{
			MarriedCouple.OnVillagersMarried -= CheckAffinity;
		}

		protected virtual void CheckAffinity(Villager a, Villager b)
		{
			if (IsConditionMet) return;

			// The affinity is read through villager a's family couple, which is expected to be set
			// by the time the married event fires.
			int affinityIndex = thresholdsTable.GetValue(a.Family.MarriedCouple.CoupleAffinity.GetAffinity());
			isValid = GenericComparison(affinityIndex, targetedAffinityLevel, comparison);

			// Progress is updated on every wedding, so a failing wedding sets isValid to false and
			// re-checks without completing.
			UpdateConditionProgress();
		}
	}
}
