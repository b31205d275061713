/*
 * Holds a road's houses and the lots they are grouped into, and handles buying new houses and
 * paying for them. Init creates the lots, unlocks the first one and builds the start houses when
 * there is no save data. Each new house goes through AddNewHouse, which fills the current last lot
 * and unlocks the next lot once it is full. After each purchase the next house cost is recomputed
 * and OnNewHouseBought is raised, which views, HUD and sound code listen to. Deserialize rebuilds
 * saved houses by force-buying one per entry.
 */
using Kingdom.Run.Resource;
using System.Collections.Generic;
using Kingdom.Application.Generic.Sound;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using Kingdom.Run.House;
using UnityEngine;
using TPLib;
using Framework;
using Framework.Save;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager.Identity;
using TPLib.Log;

namespace Kingdom.Run.Road
{
	using House = Kingdom.Run.House.House;

	/// <summary>
	/// A road contains houses where villagers live in.
	/// </summary>
	public abstract class Road : Owner, ISerializable, IAccessibleToPlayer
	{
		/* Event */
		public event Action<bool> OnIsAccessibleToPlayerChanged = (bool a) => { };
		public event Action OnNewHouseBought = () => { };
		public event Action OnNewHouseLotUnlocked = () => { };

		protected Road() { }

		/* Attributes */
		[SerializeField]
		private House[] startHouses;
		[SerializeField]
		private House basicHouse;
		[SerializeField]
		private HouseCostSettings houseCostSettings;
		[SerializeField, Range(1, 1000)]
		private int maxHousesCount = 100;
		/// <summary>
		/// True only while BuyNewHouse is adding the house, updating the cost and raising
		/// OnNewHouseBought, so those handlers can read it as true.
		/// </summary>
		private bool isBuildingANewHouse;

		/* Properties */
		public List<House> Houses { get; protected set; } = new List<House>();
		public List<HouseLot> HouseLots { get; protected set; } = new List<HouseLot>();
		/// <summary>
		/// The index is clamped to the last lot, so this stays in range even if the index has moved
		/// past the end.
		/// </summary>
		public HouseLot LastHouseLot => HouseLots[Mathf.Min(LastHouseLotIndex, HouseLots.Count - 1)];
		public int LastHouseLotIndex{ get; private set; }
		public bool IsAccessibleToPlayer { get; protected set; } = true;
		public bool HasMaxHouses => Houses.Count >= MaxHousesCount;
		public bool IsBuildingANewHouse => isBuildingANewHouse;
		public HouseCostSettings HouseCostSettings => houseCostSettings;
		public int MaxHousesCount => maxHousesCount;
		public ResourceCosts NewHouseCosts { get; protected set; }

		/* Methods */
		public void BuyNewHouse(bool force = false)
		{
			Log($"Trying to build the house {Houses.Count}...");

			if (HasMaxHouses)
			{
				Log($"Failed to build the house {Houses.Count} because we reached the max houses count ({MaxHousesCount}).");
				return;
			}

			if (!force)
			{
				NewHouseCosts?.Pay();
				Log($"The house {Houses.Count} is bought.");
			}
			else
			{
				Log($"The house {Houses.Count} is force built.");
			}

			isBuildingANewHouse = true;

			House newHouse = CreateInstance<House>();
			newHouse.Copy(basicHouse);
			newHouse.Init();

			AddNewHouse(newHouse);
			UpdateNewHouseCost();
			OnNewHouseBought();

			isBuildingANewHouse = false;
		}

		public bool CanBuyNewHouse()
		{
			if (NewHouseCosts == null || HasMaxHouses)
				return false;

			return NewHouseCosts.IsPayable();
		}

		public void ChangeIsAccessibleToPlayer(bool newAccessible)
		{
			if (newAccessible == IsAccessibleToPlayer)
				return;

			IsAccessibleToPlayer = newAccessible;
			OnIsAccessibleToPlayerChanged?.Invoke(IsAccessibleToPlayer);
		}

		public override void Copy(Owner ownerToCopy)
		{
			base.Copy(ownerToCopy);
			// The name gets the instance ID appended so that copies of the same road have
			// different names. The array and settings are shared by reference with the source.
			Road otherRoad = ownerToCopy as Road;

			name = otherRoad.name + GetInstanceID();

			startHouses = otherRoad.startHouses;
			basicHouse = otherRoad.basicHouse;
			houseCostSettings = otherRoad.houseCostSettings;
			maxHousesCount = otherRoad.maxHousesCount;
		}

		public House FindFreeHouse()
		{
			return Houses.Find(house => house.IsEmpty);
		}

		/// <summary>
		/// One lot holds four houses, so the lot count is rounded up. For example, 100 max houses
		/// gives 25 lots and 10 gives 3.
		/// </summary>
		public override void Init(ISerializedData roadSave = null)
		{
			base.Init(roadSave);

			Houses.Clear();
			HouseLots.Clear();

			int houseLotCount = Mathf.CeilToInt(maxHousesCount / 4f);
			for (int i = 0; i < houseLotCount; i++)
			{
				HouseLots.Add(new HouseLot());
			}

			LastHouseLotIndex = 0;
			HouseLots[0].Unlock();

			houseCostSettings.Init();
			if (roadSave == null)
			{
				// Only the length of startHouses is used. Each start house is a fresh copy of
				// basicHouse.
				for (int i = 0; i < startHouses.Length; i++)
				{
					House newHouse = CreateInstance<House>();
					newHouse.Copy(basicHouse);
					newHouse.Init();

					AddNewHouse(newHouse);
				}
			}

			UpdateNewHouseCost();
			TPSingleton<SoundManager>.Instance.AmbiancePlayer.RefreshHouseCount();
		}

		/// <summary>
		/// When the settings return null, the previous cost is kept.
		/// </summary>
		public void UpdateNewHouseCost()
		{
			ResourceCosts score = houseCostSettings.GetCurrentCost();
			if (score != null)
				NewHouseCosts = score;
		}

		/// <summary>
		/// Returns the villagers of the houses just before and after the first house that holds
		/// this villager. For example, a villager in house 0 of 3 only gets house 1's villagers.
		/// The list is empty when the villager is not found.
		/// </summary>
		public List<Villager.Villager> GetVillagersLivingNextOfVillager(Villager.Villager villager)
		{
			List<Villager.Villager> nextVillagers = new List<Villager.Villager>();
			for (int i = 0; i < Houses.Count; i++)
			{
				if(Houses[i].HasVillager(villager))
				{
					if (i > 0)
						nextVillagers.AddRange(Houses[i - 1].GetVillagers());
					if (i < Houses.Count - 1)
						nextVillagers.AddRange(Houses[i + 1].GetVillagers());

					return nextVillagers;
				}
			}

			return nextVillagers;
		}

		/// <summary>
		/// When the last lot fills and the road is below its max, the next lot is unlocked and
		/// becomes the target for later houses.
		/// </summary>
		protected void AddNewHouse(House newHouse)
		{
			LastHouseLot.TryAddHouse(newHouse);
			Houses.Add(newHouse);

			if (LastHouseLot.IsFull && !HasMaxHouses)
			{
				LastHouseLotIndex++;
				LastHouseLot.Unlock();
				OnNewHouseLotUnlocked();
			}
		}

		[DevConsoleCommand("RoadBuyNewHouse")]
		public static void DBG_RoadBuyNewHouse(bool forceBuy = false, int houseCount = 1)
		{
			// Without force, each iteration buys only if the house is still affordable. The loop
			// keeps running either way.
			for (int i = 0; i < houseCount; i++)
			{
				if (TownManager.Instance.Road.CanBuyNewHouse() || forceBuy)
					TownManager.Instance.Road.BuyNewHouse(forceBuy);
			}
		}

		[DevConsoleCommand("RoadMoveIn")]
		public static void DBG_RoadMoveIn([StringConverter(typeof(Identity.StringToVillagerIdConverter))] string villagerId, int houseIndex = -1)
		{
			// Valid indexes are -1 (first free house) through Houses.Count - 1. With 3 houses,
			// index 3 is rejected.
			if (houseIndex < -1 || (houseIndex >= 0 && houseIndex >= TownManager.Instance.Road.Houses.Count))
			{
				DebugManager.Instance.LogDevConsoleError($"There is not any house for this index ({houseIndex}).");
				return;
			}

			Villager.Villager villager = Identity.GetVillagerById(villagerId);

			if (villager == null)
			{
				DebugManager.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
				return;
			}

			House house = houseIndex == -1 ? TownManager.Instance.Road.FindFreeHouse() : TownManager.Instance.Road.Houses[houseIndex];

			// When no house is free, -1 falls back to the first house.
			if(houseIndex == -1 && house == null && TownManager.Instance.Road.Houses.Count > 0)
			{
				house = TownManager.Instance.Road.Houses[0];
			}

			if (house == null)
			{
				DebugManager.Instance.LogDevConsoleError($"Can't find any house.");
				return;
			}

			if(!house.CanMoveIn(villager))
			{
				DebugManager.Instance.LogDevConsoleError($"The villager {villagerId} can't move in because either it is a child in the family or the house has not enough room for the family children.");
				return;
			}


			house.ChangeFamily(villager.Family);
			DebugManager.Instance.LogDevConsole($"{villagerId} is the new owner of the house.");
		}

		/* Interfaces */
		#region ISerializable implementation
		public void Deserialize(ISerializedData serializedData)
		{
			RoadSerialized roadSerialized = serializedData as RoadSerialized;
			IsAccessibleToPlayer = roadSerialized.IsAccessibleToPlayerSerialized;

			// Each saved house is rebuilt with a forced purchase, so no cost is paid, but the cost
			// is updated and OnNewHouseBought fires. The newly added last house then loads its
			// saved state.
			for (int i = 0; i < roadSerialized.Houses.Length; i++)
			{
				BuyNewHouse(true);
				Houses[^1].Deserialize(roadSerialized.Houses[i]);
			}
		}
		#endregion

		#region ISerializable implementation
		public abstract Road CreateInstance();

		public abstract ISerializedData Serialize();

		public abstract class RoadSerialized : ISerializedData
		{
			protected RoadSerialized() { }

			/* Properties */
			public House.HouseSerialized[] Houses { get; set; }
			public bool IsAccessibleToPlayerSerialized { get; set; }
		}
		#endregion
	}
}
