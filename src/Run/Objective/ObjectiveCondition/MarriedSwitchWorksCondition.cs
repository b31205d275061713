namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Kingdom.Run.Couple;
	using Kingdom.Run.Villager;
	using Kingdom.Run.Villager.Work;
	using UnityEngine;

	/// <summary>
	/// Objective condition : When two villagers get married, one must be in the first work and the other one in the second work.
	/// The order of the two villagers doesn't matter.
	/// </summary>
	public class MarriedSwitchWorksCondition : ObjectiveCondition
	{
		[SerializeField]
		private Work firstTargetedWork;

		[SerializeField]
		private Work secondTargetedWork;

		private bool isValid;

		protected override bool CheckConditionMet()
		{
			return isValid;
		}

		protected override void RegisterEvents()
		{
			MarriedCouple.OnVillagersMarried += CheckMarriedVillagers;
		}

		protected override void UnregisterEvents()
		{
			MarriedCouple.OnVillagersMarried -= CheckMarriedVillagers;
		}

		private void CheckMarriedVillagers(Villager a, Villager b)
		{
			if (IsConditionMet) return;

			// Either villager may hold either work; a villager with no building slot or no linked
			// work never matches.
			if ((a.BuildingSlot?.LinkedWork?.Id == firstTargetedWork.Id && b.BuildingSlot?.LinkedWork?.Id == secondTargetedWork.Id)
				|| (a.BuildingSlot?.LinkedWork?.Id == secondTargetedWork.Id && b.BuildingSlot?.LinkedWork?.Id == firstTargetedWork.Id))
			{
				// isValid is never reset, so one matching wedding is enough for the rest of the
				// run.
				isValid = true;

				UpdateConditionProgress();
			}
		}
	}
}
