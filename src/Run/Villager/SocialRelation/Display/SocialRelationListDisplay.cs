/*
 * Lists the villagers that a chosen villager has social relations with, as portraits in a scroll
 * view filtered by the HUD filters. The relations are copied into a local list when the villager
 * changes and on every relation change. They are then filtered and mapped to the other villager of
 * each relation before filling the scroll view. Filter changes and scroll or top and bottom button
 * changes rebuild the portraits from that list and refresh the visible ones. Init must run once
 * before OnEnable reattaches the scroll listeners.
 */
using System.Collections.Generic;
using Framework;
using Kingdom.Run.Villager.VillagerPopup;
using Sirenix.OdinInspector;
using UnityEngine;
using Slider = UnityEngine.UI.Slider;
using Kingdom.Run.Misc;
using System.Linq;

namespace Kingdom.Run.Villager.SocialRelation.Display
{
	public class SocialRelationListDisplay : SerializedMonoBehaviour
	{
		[SerializeField] private SocialRelationHUDFiltersList filtersList;
		[SerializeField] private ScrollViewVillagerPortrait scrollViewVillagerPortrait;
		
		private List<RelationSlot> pooledSlots=new List<RelationSlot>();
		private List<RelationSlot> usedSlots=new List<RelationSlot>();

		List<Relation> relations=new List<Relation>();
		
		private Villager villager;
		private bool initialized;

		public void ChangeVillager(Villager newVillager)
		{
			// The old villager's relation listener is removed first, so only the current
			// villager's changes rebuild the list.
			if (villager != null)
			{
				villager.SocialRelations.OnRelationsChanged -= OnNewRelationCreated;
			}
			villager = newVillager;
			if (villager != null)
			{
				LoadAllVillagerSlots();
				LoadPortraits();
				villager.SocialRelations.OnRelationsChanged += OnNewRelationCreated;
			}
			else
			{
				HidePortraits();
			}
			
		}

		public void Init()
		{
			// Repeat calls are ignored, so the filter and scroll listeners are added only once.
			if (initialized)
			{
				return;
			}

			InitFilters();
			scrollViewVillagerPortrait.OnScrollChanged+=OnFiltersChanged;
			scrollViewVillagerPortrait.OnBottomButtonChanged+=OnFiltersChanged;
			scrollViewVillagerPortrait.OnTopButtonChanged+=OnFiltersChanged;
			initialized = true;
		}

		public void Refresh()
		{
			foreach (var portrait in scrollViewVillagerPortrait.UsedPortraits)
			{
				// Inactive pooled portraits are skipped.
				if (portrait.GameObject.activeSelf)
				{
					portrait.Refresh(); 
				}
			}
		}

		protected void InitFilters()
		{
			filtersList.Init();
			filtersList.AddRefreshListener(OnFiltersChanged);
		}

		private void HidePortraits()
		{
			scrollViewVillagerPortrait.HidePortraits();
		}

		private void LoadAllVillagerSlots()
		{
			// Rebuilds the snapshot from scratch, so a removed relation disappears on the next
			// load.
			relations.Clear();
			for (int i = 0; i < villager.SocialRelations.Relations.Count; i++)
			{
				relations.Add(villager.SocialRelations.Relations[i]);
			}
		}


		private void LoadPortraits()
		{
			// Each relation that passes the filters becomes its other villager, in relation order.
			var slots = relations.FindAll(x => filtersList.AreSocialRelationFiltersMatching(x)).Select(x => x.GetOtherVillager()).ToList();
			scrollViewVillagerPortrait.FillPortraits(slots);
		}
		

		private void OnFiltersChanged()
		{
			LoadPortraits();
			Refresh(); 
		}

		private void OnNewRelationCreated()
		{
			LoadAllVillagerSlots();
			LoadPortraits();
			Refresh();
		}

		private void OnEnable()
		{
			// Before Init has run, the scroll listeners are left for Init itself to add.
			if (!initialized)
			{
				return;
			}
			scrollViewVillagerPortrait.OnScrollChanged+=OnFiltersChanged;
			scrollViewVillagerPortrait.OnBottomButtonChanged+=OnFiltersChanged;
			scrollViewVillagerPortrait.OnTopButtonChanged+=OnFiltersChanged;
		}

		/// <summary>
		/// Scroll listeners are removed here; OnEnable adds them back once Init has run, so
		/// scrolling keeps reloading portraits after a disable and re-enable.
		/// </summary>
		private void OnDisable()
		{
			scrollViewVillagerPortrait.OnScrollChanged-=OnFiltersChanged;
			scrollViewVillagerPortrait.OnBottomButtonChanged-=OnFiltersChanged;
			scrollViewVillagerPortrait.OnTopButtonChanged-=OnFiltersChanged;
		}

		private void OnDestroy()
		{
			// Removing handlers that OnDisable already removed leaves the events unchanged.
			scrollViewVillagerPortrait.OnScrollChanged-=OnFiltersChanged;
			scrollViewVillagerPortrait.OnBottomButtonChanged-=OnFiltersChanged;
			scrollViewVillagerPortrait.OnTopButtonChanged-=OnFiltersChanged;
		}
	}
}
