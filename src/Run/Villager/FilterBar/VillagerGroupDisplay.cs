/*
 * Shows one villager group: sets its label and lays out a pooled placeholder per villager,
 * registering each placeholder with the filter bar and linking its show and hide events to the
 * bar's portrait assignment. The bar calls ChangeVillagerGroup and then Refresh during its own
 * rebuild.
 */
namespace Kingdom.Run.Villager.FilterBar
{
	using System.Collections.Generic;
	using Kingdom.Application.Generic;
	using Kingdom.Run.Villager.FilterBar.VillagerGroups;
	using TMPro;
	using TPLib;
	using UnityEngine;

	public class VillagerGroupDisplay : MonoBehaviour
	{
		public VillagerGroup VillagerGroup { get; set; }

		public List<PortraitPlaceholder> DisplayedPlaceHolders = new List<PortraitPlaceholder>();

		public RectTransform RectTransform => this.transform as RectTransform;

		[SerializeField]
		private PortraitPlaceholder villagerWorkAbilityPortraitPrefab;

		[SerializeField]
		private List<PortraitPlaceholder> villagerWorkAbilityPortraitPooled;

		[SerializeField]
		private Transform portraitParent;

		[SerializeField]
		private TextMeshProUGUI label;

		[SerializeField]
		private GameObject labelBackground;

		public void ChangeVillagerGroup(VillagerGroup villagerGroup)
		{
			this.VillagerGroup = villagerGroup;
		}

		public void OnLocalize()
		{
			this.label.text = this.VillagerGroup.GetLabel();
		}

		/// <summary>
		/// Unsubscribes the previous placeholders first, because pooled placeholders are reused and
		/// would otherwise gather duplicate handlers. A null group clears the list but leaves the
		/// label and placeholders untouched.
		/// </summary>
		public void Refresh()
		{
			for (int i = 0; i < this.DisplayedPlaceHolders.Count; i++)
			{
				this.DisplayedPlaceHolders[i].OnPortraitHide -= TPSingleton<UILinker>.Instance.VillagerFilterBar.UpdateShownPortraits;
				this.DisplayedPlaceHolders[i].OnPortraitShow -= TPSingleton<UILinker>.Instance.VillagerFilterBar.UpdateHiddenPortraits;
			}

			this.DisplayedPlaceHolders.Clear();

			if (this.VillagerGroup != null)
			{
				this.label.text = this.VillagerGroup.GetLabel();

				// Adds each placeholder to the filter bar's list, which that bar cleared at the
				// start of its own Refresh, then binds it to villager i of the group.
				System.Action<int, PortraitPlaceholder> action = (int i, PortraitPlaceholder portrait) =>
				{
					TPSingleton<UILinker>.Instance.VillagerFilterBar.PortraitPlaceholders.Add(portrait);
					this.DisplayedPlaceHolders.Add(portrait);
					portrait.OnPortraitHide += TPSingleton<UILinker>.Instance.VillagerFilterBar.UpdateShownPortraits;
					portrait.OnPortraitShow += TPSingleton<UILinker>.Instance.VillagerFilterBar.UpdateHiddenPortraits;
					portrait.ChangeVillager(this.VillagerGroup[i], this);
				};
				Helpers.RefreshPooledInstantiation(this.villagerWorkAbilityPortraitPrefab, this.portraitParent, this.VillagerGroup.Count, ref this.villagerWorkAbilityPortraitPooled, action, null);
			}
		}
	}
}
