/*
 * Before a wedding, looks up the relation of the given category from villager a toward villager b.
 * It completes when that relation's level compares true against targetedLevel using the configured
 * comparison.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Kingdom.Run.Couple;
	using Kingdom.Run.Villager;
	using Kingdom.Run.Villager.SocialRelation;
	using System;
	using static TPHelpers;
	using TPLib.Log;
	using UnityEngine;

	/// <summary>
	/// Objective condition : on weeding, when the villagers' relation match the threshold
	/// </summary>
	[Serializable]
	public class MarriedWithRelationLevelCondition : ObjectiveCondition
	{
		[SerializeField]
		private SocialRelationOwner.EnumCategory category;
		[SerializeField]
		private E_GenericComparison comparison = E_GenericComparison.Equal;
		[SerializeField]
		private int targetedLevel;

		private bool isValid;

		protected override bool CheckConditionMet()
		{
			return isValid;
		}

		protected override void RegisterEvents()
		{
			// Hooks the before-marriage event, while the other marriage conditions here use the
			// after-marriage one.
			MarriedCouple.OnBeforeVillagersMarried += CheckVillagers;
		}

		protected override void UnregisterEvents()
		{
			MarriedCouple.OnBeforeVillagersMarried -= CheckVillagers;
		}

		private void CheckVillagers(Villager a, Villager b)
		{
			if (IsConditionMet) return;

			Relation relation = a.SocialRelations.GetRelationWith(b, category);

			// When no relation of this category exists, nothing is updated and isValid keeps its
			// previous value.
			if(relation != null)
			{
				isValid = GenericComparison(relation.Level, targetedLevel, comparison);
				UpdateConditionProgress();
			}
		}
	}
}
