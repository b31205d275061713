/*
 * Ties scene house slots and lot visuals to the linked road's houses and lots by list index. A
 * construction area is placed at the first slot without a house. When a house is bought, the
 * newest house is bound to its slot and the layout is refreshed.
 */
using TPLib;
using System.Collections.Generic;
using UnityEngine;
using Framework;
using Kingdom.Run.House;
using Kingdom.Run.Town;
using System;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Road
{
	public class RoadWorld : SerializedMonoBehaviour
	{
		[SerializeField]
		private List<HouseWorldGroup> houses;

		[SerializeField]
		private List<HouseLotWorld> houseLotWorlds;

		[SerializeField]
		private Transform constructionAreaTransform;

		public static HouseWorldGroup TargetedHouse { get; set; }

		public List<HouseWorldGroup> Houses => houses;
		public List<HouseLotWorld> HouseLotWorlds => houseLotWorlds;
		public Road LinkedRoad { get; private set; }

		public void ChangeRoad(Road newRoad)
		{
			if (newRoad == LinkedRoad)
				return;

			LinkedRoad = newRoad;
		}

		public int GetHouseLotWorldIndex(HouseLotWorld houseLotWorld)
		{
			if (houseLotWorld == null)
					return -1;

			return HouseLotWorlds.IndexOf(houseLotWorld);
		}

		public void Init()
		{
			if (LinkedRoad == null)
			{
				return;
			}

			TownManager.Instance.Road.OnNewHouseBought += RefreshOnHouseBought;
			for (int i = 0; i < houses.Count; i++)
			{
				houses[i].Init();
				// Slots beyond the road's house count get null.
				houses[i].ChangeHouse(LinkedRoad.Houses.Count > i ? LinkedRoad.Houses[i] : null);
			}

			for (int i = 0; i < HouseLotWorlds.Count; i++)
			{
				HouseLotWorlds[i].ChangeLinkedHouseLot(TownManager.Instance.Road.HouseLots[i]);
			}
		}

		public void Refresh()
		{
			if (LinkedRoad == null)
			{
				return;
			}

			// The loop refreshes slots up to and including the first empty one. For example, with
			// 3 houses it refreshes slots 0 to 3 and puts the construction area at slot 3's x. If
			// every slot holds a house, x stays 0.
			float dFirstConstructionPosX = 0f;
			for (int i = 0; i < houses.Count; i++)
			{
				houses[i].Refresh();
				if(LinkedRoad.Houses.Count == i)
				{
					dFirstConstructionPosX = houses[i].transform.position.x;
					break;
				}
			}
			
			constructionAreaTransform.PositionX(dFirstConstructionPosX);
		}

		private void OnDestroy()
		{
			if (!TownManager.Exist())
				return;

			TownManager.Instance.Road.OnNewHouseBought -= RefreshOnHouseBought;
		}

		private void RefreshOnHouseBought()
		{
			if (LinkedRoad == null)
				return;

			// The handler runs after the house is added, so the count is at least 1. The newest
			// house is bound only when a slot exists for it.
			if(houses.Count >= LinkedRoad.Houses.Count)
			{
				houses[LinkedRoad.Houses.Count - 1].ChangeHouse(LinkedRoad.Houses[LinkedRoad.Houses.Count - 1]);
			}
			Refresh();
		}
	}
}
