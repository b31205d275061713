/*
 * Counts how many times the family's forced-baby-expect event fires and completes when that count
 * reaches targetAmount. The count is saved and restored through the nested serialized class, so
 * progress carries across a save and load.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Framework.Save;
	using Kingdom.Run.Family;
	using TPLib.Log;
	using UnityEngine;

	public class ForceBabyExpectCondition : ObjectiveCondition, ISerializable
	{
		public class ForceBabyExpectConditionSerialized : ObjectiveConditionSerialized
		{
			public int CurrentAmount { get; set; }
		}

		[SerializeField]
		private int targetAmount;

		private int currentAmount;

		protected override bool CheckConditionMet()
		{
			// Uses equality, so this is true only at exactly targetAmount; the guard in
			// IncreaseAmount stops counting once the condition has been met.
			return currentAmount == targetAmount;
		}

		protected override void RegisterEvents()
		{
			Family.OnForceExpectBaby += IncreaseAmount;
		}

		protected override void UnregisterEvents()
		{
			Family.OnForceExpectBaby -= IncreaseAmount;
		}

		private void IncreaseAmount()
		{
			// After the condition is met, further events neither change the count nor log.
			if (IsConditionMet) return;

			currentAmount++;

			UpdateConditionProgress();

			LinkedObjective.Owner.Log($"Condition ForceBabyExpect updated at {currentAmount}/{targetAmount} for the Achievement/Objective : {LinkedObjective.Id}");
		}

		public override void Deserialize(ISerializedData serializedData)
		{
			// Data of any other type is ignored, leaving the current state untouched.
			if (serializedData is not ForceBabyExpectConditionSerialized data) return;

			IsConditionMet = data.IsConditionMet;
			// The count is restored even when the condition is already met.
			currentAmount = data.CurrentAmount;

			if(IsConditionMet == false)
            {
				LinkedObjective.Owner.Log($"Condition ForceBabyExpect updated at {currentAmount}/{targetAmount} for the Achievement/Objective : {LinkedObjective.Id}");
			}
		}

		public override ISerializedData Serialize()
		{
			return new ForceBabyExpectConditionSerialized()
			{
				IsConditionMet = IsConditionMet,
				CurrentAmount = currentAmount
			};
		}
	}
}
