/*
 * State of one trading space: a status, the resource cost the player pays and the resource amount
 * received. Pay charges the cost and marks the space as waiting for the merchant. It then credits
 * the given resource to the town, notifies the trading object and raises OnResourcePaid, in that
 * order. Serialize stores resource Ids and amounts, and Deserialize rebuilds the cost and amount
 * by looking those Ids up in the town's resource owner, so TownManager must be available when
 * loading.
 */
using System;
using Framework.Save;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;

namespace Kingdom.Run.Neighbourhood
{
	public class TradingSpaceInfo : ISerializable
	{
		/// <summary>
		/// Static, so subscribers hear payments from every trading space and receive the given
		/// resource and its amount.
		/// </summary>
		public static event Action<Kingdom.Run.Resource.Resource, int> OnResourcePaid = (a, b) => {};
		
		private NeighbourTrading.EnumStatus status;
		private ResourceCost resourceAsked;
		private ResourceAmount resourceGiven;

		public NeighbourTrading.EnumStatus Status => this.status;
		public ResourceCost ResourceAsked => this.resourceAsked;
		public ResourceAmount ResourceGiven => this.resourceGiven;

		public void ChangeResources(ResourceCost resourceAsked, ResourceAmount resourceGiven)
		{
			this.resourceAsked = resourceAsked;
			this.resourceGiven = resourceGiven;
		}

		public void ChangeStatus(NeighbourTrading.EnumStatus status)
		{
			this.status = status;
		}
		
		/// <summary>
		/// Both resources must have been set through ChangeResources or Deserialize before paying.
		/// </summary>
		public void Pay()
		{
			this.resourceAsked.Pay();
			this.status = NeighbourTrading.EnumStatus.WaitingForMerchant;
			TPSingleton<TownManager>.Instance.ResourcesOwner.IncreaseResource(this.resourceGiven.Resource.Id, this.resourceGiven.Amount);
			TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradePayed();
			OnResourcePaid?.Invoke(this.resourceGiven.Resource, this.resourceGiven.Amount);
		}

		public void Deserialize(ISerializedData serializedData)
		{
			var deserializedData = serializedData as TradingSpaceInfoSerialized;
			// A null or wrongly typed record throws when the status is read.
			this.status = (NeighbourTrading.EnumStatus)deserializedData!.Status;
			this.resourceAsked = new ResourceCost(TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(deserializedData.AskedResource),
				deserializedData.AskedAmount,
				false);
			this.resourceGiven = new ResourceAmount(TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(deserializedData.GainedResource),
				deserializedData.GainedAmount);
		}

		public ISerializedData Serialize()
		{
			// If either side was never assigned, a placeholder is written with Bread and amount 1
			// on both sides, keeping the current status.
			if (this.resourceAsked != null && this.resourceGiven != null)
			{
				return new TradingSpaceInfoSerialized
				{
					Status = (int) this.status,
					AskedResource = this.resourceAsked.Resource != null ? this.resourceAsked.Resource.Id : "Bread",
					AskedAmount = this.resourceAsked.Amount,
					GainedResource = this.resourceGiven.Resource != null ? this.resourceGiven.Resource.Id : "Bread",
					GainedAmount = this.resourceGiven.Amount
				};
			}
			else
			{
				return new TradingSpaceInfoSerialized
				{
					Status = (int) this.status,
					AskedResource = "Bread",
					AskedAmount = 1,
					GainedResource = "Bread",
					GainedAmount = 1
				};
			}
		}

		public class TradingSpaceInfoSerialized : ISerializedData
		{
			public int Status { get; set; }
			public string AskedResource { get; set; }
			public int AskedAmount { get; set; }
			public string GainedResource { get; set; }
			public int GainedAmount { get; set; }
		}
	}
}
