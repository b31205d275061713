/*
 * Counts deals accepted through the neighbourhood trading system and completes once the count
 * reaches dealAmountTargeted. Init resets the count to zero, and Deserialize can then restore a
 * saved count, so Init is expected to run before Deserialize.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Framework.Save;
	using Kingdom.Run.Neighbourhood;
	using System;
	using TPLib;
	using TPLib.Log;
	using UnityEngine;

	[Serializable]
	public class MerchantDealAmountCondition : ObjectiveCondition, ISerializable
	{
		public class MerchantDealAmountConditionSerialized : ObjectiveConditionSerialized
		{
			public int SavedDealAmount { get; set; }
		}

		[SerializeField]
		private int dealAmountTargeted;

		private int currentAmount;

		public override void Init()
		{
			base.Init();

			// Runs after base.Init, which clears IsConditionMet, so a fresh objective always
			// starts from zero deals.
			currentAmount = 0;
		}

		protected override bool CheckConditionMet()
		{
			// Uses at least rather than equality, so a target of 3 is met on the third deal and
			// stays met.
			return currentAmount >= dealAmountTargeted;
		}

		protected override void RegisterEvents()
		{
			TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnDealAccepted += DealAccepted;
		}

		protected override void UnregisterEvents()
		{
			// Unsubscribes only when the manager singleton and its trading object still exist, so
			// removing listeners after they are gone does nothing.
			if (TPSingleton<NeighbourhoodManager>.Exist() && TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading != null)
			{
				TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnDealAccepted -= DealAccepted;
			}
		}

		private void DealAccepted()
		{
			if (IsConditionMet) return;

			currentAmount++;
			UpdateConditionProgress();
			// Logs after the progress update, so the logged count includes this deal.
			LinkedObjective.Owner.Log($"Achievement/Objective : {LinkedObjective.Id}, New Deal accepted, progression : {currentAmount}/{dealAmountTargeted}");
		}

		public override void Deserialize(ISerializedData serializedData)
		{
			if (serializedData is MerchantDealAmountConditionSerialized data)
			{
				IsConditionMet = data.IsConditionMet;
				// A met condition keeps the count of zero that Init set, since no further deals
				// are counted once it is met.
				if (!IsConditionMet)
				{
					currentAmount = data.SavedDealAmount;
				}
			}
		}

		public override ISerializedData Serialize()
		{
			return new MerchantDealAmountConditionSerialized()
			{
				IsConditionMet = IsConditionMet,
				SavedDealAmount = currentAmount
			};
		}
	}
}
