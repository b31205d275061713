/*
 * Whenever a relation changes between two living villagers, checks whether either one has enough
 * relations and has only relations whose categories are in relationCategories, with matrimony
 * always allowed. A villager can optionally be limited by a profiling characteristic. Either
 * villager passing completes the condition.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Kingdom.Run.Villager;
	using Kingdom.Run.Villager.Profiling;
	using Kingdom.Run.Villager.SocialRelation;
	using System.Linq;
	using TPLib.Log;
	using UnityEngine;

	public class OnlyRelationCategoriesCondition : ObjectiveCondition
	{
		[SerializeField]
		private SocialRelationOwner.EnumCategory[] relationCategories;
		[SerializeField]
		private int minimunAmountOfRelations = 5;
		[SerializeField]
		private Profiling profiling;

		private bool validated;

		protected override bool CheckConditionMet()
		{
			return validated;
		}

		protected override void RegisterEvents()
		{
			Relation.OnARelationChanged += ARelationChanged;
		}

		protected override void UnregisterEvents()
		{
			Relation.OnARelationChanged -= ARelationChanged;
		}

		private void ARelationChanged(Villager villagerA, Villager villagerB)
		{
			if (IsConditionMet) return;

			// If either villager is dead, the change is ignored for both villagers.
			if (villagerA.IsDead || villagerB.IsDead) return;

			// A married villager needs one extra relation, since the matrimony relation is counted
			// too: with the default of 5, a married villager needs 6.
			if (villagerA.SocialRelations.Relations.Count >= minimunAmountOfRelations + (villagerA.Family.MarriedCouple.IsMarried() ? 1 : 0))
			{
				// A null profiling lets any villager qualify.
				if (profiling == null || profiling.HasCharacteristic(villagerA))
				{
					// Fails if any relation has a category outside the allowed list, other than
					// matrimony.
					if (!villagerA.SocialRelations.Relations.Any(x => !relationCategories.Contains(x.Category) && x.Category != SocialRelationOwner.EnumCategory.Matrimony))
					{
						validated = true;
						UpdateConditionProgress();
						return;
					}
				}
			}

			// Villager B is checked the same way, but only when villager A did not complete the
			// condition.
			if (villagerB.SocialRelations.Relations.Count >= minimunAmountOfRelations + (villagerB.Family.MarriedCouple.IsMarried() ? 1 : 0))
			{
				if (profiling == null || profiling.HasCharacteristic(villagerB))
				{
					if (!villagerB.SocialRelations.Relations.Any(x => !relationCategories.Contains(x.Category) && x.Category != SocialRelationOwner.EnumCategory.Matrimony))
					{
						validated = true;
						UpdateConditionProgress();
						return;
					}
				}
			}
		}
	}
}
