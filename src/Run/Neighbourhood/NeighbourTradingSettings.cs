/*
 * Asset that bundles the neighbour trading configuration: the trader building reference, the
 * merchant resource table, the cooldown setting, two call-cost settings and a monologue count.
 * Init forwards to the Init of each nested setting.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Neighbourhood
{
	[CreateAssetMenu(fileName = "Neighbour Trading Settings", menuName = "Kingdom/Neighbourhood/Neighbour Trading Settings", order = 0)]
	public class NeighbourTradingSettings : SerializedScriptableObject
	{
		[SerializeField] private Building.Building traderBuilding;
		[SerializeField] private MerchantResourcesTable merchantResourcesTable;
		[SerializeField] private NeighbourTradingCooldownSetting cooldownSetting;
		[SerializeField] private NeighbourTradingCallCostHeart callingCostHeart;
		[SerializeField] private NeighbourTradingCallCostVegetable callingCostVegetable;
		[SerializeField] private int merchantMonologueCount = 0;

		public NeighbourTradingCooldownSetting CooldownSetting => this.cooldownSetting;
		public NeighbourTradingCallCostHeart CallingCostHeart => this.callingCostHeart;
		public NeighbourTradingCallCostVegetable CallingCostVegetable => this.callingCostVegetable;

		/// <summary>
		/// Looks up, on every read, the town's building that has the same Id as the serialized
		/// reference. The cooldown check reads IsBuilt on this result. TownManager must exist when
		/// the property is read.
		/// </summary>
		public Building.Building TraderBuilding
		{
			get
			{
				return TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(this.traderBuilding.Id);
			}
		}

		public MerchantResourcesTable MerchantResourcesTable => this.merchantResourcesTable;
		public int MerchantMonologueCount => this.merchantMonologueCount;

		/// <summary>
		/// Initialises in a fixed order: cooldown, heart cost, vegetable cost, then the merchant
		/// table.
		/// </summary>
		public void Init()
		{
			this.CooldownSetting.Init();
			this.CallingCostHeart.Init();
			this.CallingCostVegetable.Init();
			this.MerchantResourcesTable.Init();
		}
	}
}
