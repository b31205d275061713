/*
 * Shows the town's villagers as a scrollable bar of groups, picked and ordered by the active
 * filters and optional ordering, with a live count of living villagers. Refresh is the central
 * rebuild: it returns every work-ability portrait to a stack pool, rebuilds the group displays
 * (which re-register their placeholders in PortraitPlaceholders), then gives a pooled or new
 * portrait to each displayed placeholder while the bar is unfolded. Placeholder show and hide
 * events and the fold button take or release single portraits between rebuilds.
 * VillagerWorkAbilityPortraits maps villager Id to the portrait currently assigned, so each
 * villager holds at most one.
 */
namespace Kingdom.Run.Villager.FilterBar
{
	using System.Collections.Generic;
	using System.Linq;
	using Kingdom.Application.Generic;
	using Kingdom.Application.Generic.Tween;
	using Kingdom.Run.Family;
	using Kingdom.Run.House;
	using Kingdom.Run.Town;
	using Kingdom.Run.Villager.FilterBar.Filter;
	using Kingdom.Run.Villager.FilterBar.Order;
	using Kingdom.Run.Villager.FilterBar.VillagerGroups;
	using Kingdom.Run.Villager.Identity.Portrait;
	using Kingdom.Run.Villager.VillagerBar;
	using Sirenix.OdinInspector;
	using TMPro;
	using TPLib;
	using TPLib.Localization;
	using UnityEngine;

	public class VillagerFilterBar : SerializedMonoBehaviour
	{
		/// <summary>
		/// Live filter set read by Refresh; its refresh listener is added in Start and removed in
		/// OnDestroy.
		/// </summary>
		[SerializeField]
		private FiltersList filtersList = new FiltersList();

		/// <summary>
		/// Layout that ResetToPreviousLayout restores; Start replaces it with a deep copy of the
		/// initial filters so later edits to filtersList do not change it.
		/// </summary>
		private FiltersList previousLayout = new FiltersList();

		/// <summary>
		/// Filled by VillagerGroupDisplay.Refresh for each placeholder it sets up, and cleared at
		/// the start of each Refresh, so it only lists placeholders from the latest rebuild.
		/// </summary>
		public List<PortraitPlaceholder> PortraitPlaceholders { get; set; } = new List<PortraitPlaceholder>();

		/// <summary>
		/// Keyed by villager Id; an entry exists only while that portrait is active and attached to
		/// a placeholder, and SetPortraitInPool removes it.
		/// </summary>
		public Dictionary<string, VillagerWorkAbilityPortrait> VillagerWorkAbilityPortraits { get; set; } = new Dictionary<string, VillagerWorkAbilityPortrait>();

		/// <summary>
		/// Inactive portraits waiting for reuse; FindVillagerWorkAbilityPortrait pops from here
		/// before instantiating a new one.
		/// </summary>
		public Stack<VillagerWorkAbilityPortrait> VillagerWorkAbilityPortraitsPooled { get; set; } = new Stack<VillagerWorkAbilityPortrait>();

		public VillagerFilterBarToggleFoldButton FoldButton => this.foldButton;

		public VillagersOrdering VillagersOrdering => this.villagersOrdering;

		public FoldableObject.FoldState CurrentFoldState => this.villagerFilterBarToggleFoldButton.CurrentFoldState;

		[SerializeField]
		private VillagerFilterBarToggleFoldButton foldButton;

		[SerializeField]
		private VillagerGroupDisplay villagerGroupDisplayPrefab;

		[SerializeField]
		private List<VillagerGroupDisplay> villagerGroupDisplayPooled;

		[SerializeField]
		private Transform villagerGroupParent;

		[SerializeField]
		private TextMeshProUGUI villagersAmount;

		[SerializeField]
		private RectTransform viewport;

		[SerializeField]
		private VillagerWorkAbilityPortrait villagerWorkAbilityPortraitPrefab;

		[SerializeField]
		private ScaleTween villagerAmountTweener;

		[SerializeField]
		private VillagerFilterBarToggleFoldButton villagerFilterBarToggleFoldButton;

		[SerializeField]
		private BirthAnimation birthAnimation;

		private VillagersOrdering villagersOrdering;

		private Coroutine startCoroutine;

		public void AddRefreshToLiveable(ILiveable liveable)
		{
			liveable.OnFamilyChanged += this.RefreshOnFamilyChanged;
		}

		/// <summary>
		/// Hooked to OnVillagerAdded and also called in Start for each living villager, so the
		/// count text and scale tween run once per villager at startup.
		/// </summary>
		public void AddRefreshToVillager(Villager villager)
		{
			villager.OnWorkChanged += this.Refresh;
			villager.ClassesOwner.OnCurrentClassChanged += this.Refresh;
			this.villagersAmount.text = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count.ToString();
			this.villagerAmountTweener.PlayAnim();
		}

		public void ApplyOrdering(VillagersOrdering ordering)
		{
			this.villagersOrdering = ordering;
			this.Refresh();
		}

		/// <summary>
		/// A null layout does nothing, not even a refresh. When saveCurrentFilters is set, the
		/// current filters go into previousLayout first so ResetToPreviousLayout can restore them.
		/// </summary>
		public void CopyFiltersLayout(FiltersList layout, bool saveCurrentFilters = true)
		{
			if (layout == null)
			{
				return;
			}

			if (saveCurrentFilters)
			{
				this.previousLayout.CopyFilter(this.filtersList, true);
			}

			this.filtersList.CopyFilter(layout, false);
			this.Refresh();
		}

		/// <summary>
		/// Horizontal span from 0 to the viewport's current rect width, in the viewport's local
		/// units.
		/// </summary>
		public Vector2 GetVisibleRange()
		{
			return new Vector2(0.0f, this.viewport.rect.width);
		}

		public void OnScrollChangedRefresh(Vector2 val)
		{
			this.RefreshDisplayedPortraits();
		}

		public void RemoveOrdering()
		{
			this.villagersOrdering = null;
			this.Refresh();
		}

		public void RemoveRefreshFromLiveable(ILiveable liveable)
		{
			liveable.OnFamilyChanged -= this.RefreshOnFamilyChanged;
		}

		public void RemoveRefreshFromVillager(Villager villager)
		{
			villager.OnWorkChanged -= this.Refresh;
			villager.ClassesOwner.OnCurrentClassChanged -= this.Refresh;
		}

		public void ResetToPreviousLayout()
		{
			if (this.previousLayout == null)
			{
				return;
			}

			this.filtersList.CopyFilter(this.previousLayout, true);
			this.Refresh();
		}

		public void ToggleVillagerBarAutoHideForVillagerPopup()
		{
			this.villagerFilterBarToggleFoldButton?.ToggleVillagerBarAutoHideForVillagerPopup();
		}

		/// <summary>
		/// Reparents a portrait and zeroes its anchoredPosition so it sits on its placeholder's
		/// anchor whatever its previous parent was.
		/// </summary>
		private static void ReplaceVillagerWorkAbilityPortrait(VillagerWorkAbilityPortrait villagerWorkAbilityPortrait, Transform parent)
		{
			villagerWorkAbilityPortrait.RectTransform.SetParent(parent);
			villagerWorkAbilityPortrait.RectTransform.anchoredPosition = Vector2.zero;
		}

		private void RefreshOnFamilyChanged(Family family)
		{
			this.Refresh();
		}

		private void OnDestroy()
		{
			// These are static events, so they are removed unconditionally; the TownManager events
			// are instance events and need the singleton to still exist.
			Localizer.onLocalize -= this.OnLocalize;
			VillagersOwner.OnVillagerBirth -= this.LaunchBirthAnimation;

			if (TPSingleton<TownManager>.Exist())
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerAdded -= this.AddRefreshToVillager;
				TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved -= this.RemoveRefreshFromVillager;
				TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged -= this.Refresh;
				TPSingleton<TownManager>.Instance.VillagerOwner.VillagerGroups.OnGroupsChanged -= this.Refresh;
			}

			this.filtersList?.RemoveRefreshListener(this.Refresh);
		}

		/// <summary>
		/// Reuses the most recently pooled portrait when the stack is not empty, otherwise
		/// instantiates one under the parent.
		/// </summary>
		private VillagerWorkAbilityPortrait FindVillagerWorkAbilityPortrait(Transform parent)
		{
			VillagerWorkAbilityPortrait result = (this.VillagerWorkAbilityPortraitsPooled.Count > 0) ?
				this.VillagerWorkAbilityPortraitsPooled.Pop() :
				null;
			if (result == null)
			{
				result = this.InstantiateVillagerWorkAbilityPortrait(parent);
			}
			else
			{
				VillagerFilterBar.ReplaceVillagerWorkAbilityPortrait(result, parent);
			}

			return result;
		}

		private VillagerWorkAbilityPortrait InstantiateVillagerWorkAbilityPortrait(Transform parent)
		{
			// Instantiate already parents the object; the follow-up call resets anchoredPosition
			// the same way pooled portraits are reset.
			VillagerWorkAbilityPortrait villagerWorkAbilityPortrait = Object.Instantiate(this.villagerWorkAbilityPortraitPrefab, parent);
			VillagerFilterBar.ReplaceVillagerWorkAbilityPortrait(villagerWorkAbilityPortrait, parent);
			return villagerWorkAbilityPortrait;
		}

		/// <summary>
		/// Rebuild order matters: placeholders are cleared, portraits pooled, group displays
		/// refreshed (repopulating PortraitPlaceholders), then portraits reassigned. Assignment
		/// only happens in the Unfold state; RefreshDisplayedPlaceholders covers the unfold case
		/// later.
		/// </summary>
		private void Refresh()
		{
			this.PortraitPlaceholders.Clear();

			// Walks from the last index down because SetPortraitInPool removes the entry from the
			// dictionary during the loop; the Contains check keeps a portrait from being pushed
			// onto the stack twice.
			for (int i = this.VillagerWorkAbilityPortraits.Count - 1; i >= 0; i--)
			{
				if (!this.VillagerWorkAbilityPortraitsPooled.Contains(this.VillagerWorkAbilityPortraits.ElementAt(i).Value))
				{
					this.SetPortraitInPool(this.VillagerWorkAbilityPortraits.ElementAt(i).Value);
				}
			}

			this.villagersAmount.text = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count.ToString();

			// Without a group prefab nothing is rebuilt; portraits stay pooled and only the count
			// text is updated.
			if (this.villagerGroupDisplayPrefab == null)
			{
				return;
			}

			List<VillagerGroup> groups = TPSingleton<TownManager>.Instance.VillagerOwner.VillagerGroups.GetAvailableGroups(this.filtersList, this.villagersOrdering);

			// Called per index by the pooled instantiation, pointing display i at groups[i] and
			// refreshing it, which is where placeholders get added back to PortraitPlaceholders.
			System.Action<int, VillagerGroupDisplay> action = (int i, VillagerGroupDisplay villagerGroupDisplay) =>
			{
				villagerGroupDisplay.ChangeVillagerGroup(groups[i]);
				villagerGroupDisplay.Refresh();
			};
			Helpers.RefreshPooledInstantiation(this.villagerGroupDisplayPrefab, this.villagerGroupParent, groups.Count, ref this.villagerGroupDisplayPooled, null, null, action);
			// Forces a canvas layout pass so the new group and placeholder layout is applied
			// before placeholders are refreshed and their Displayed state is read.
			Canvas.ForceUpdateCanvases();

			for (int i = 0; i < this.PortraitPlaceholders.Count; i++)
			{
				this.PortraitPlaceholders[i].Refresh();

				if (!this.PortraitPlaceholders[i].Displayed
					|| this.villagerFilterBarToggleFoldButton.CurrentFoldState != FoldableObject.FoldState.Unfold)
				{
					continue;
				}

				VillagerWorkAbilityPortrait villagerWorkAbilityPortrait = this.FindVillagerWorkAbilityPortrait(this.PortraitPlaceholders[i].transform);
				// The dictionary is empty at this point after the pooling loop above, so Add does
				// not meet an existing Id.
				this.VillagerWorkAbilityPortraits.Add(this.PortraitPlaceholders[i].Villager.Id, villagerWorkAbilityPortrait);
				villagerWorkAbilityPortrait.gameObject.SetActive(true);
				villagerWorkAbilityPortrait.ChangeVillager(this.PortraitPlaceholders[i].Villager);
				villagerWorkAbilityPortrait.Refresh();
			}
		}

		/// <summary>
		/// Called right after the fold button asks to unfold; unlike Refresh it does not check the
		/// fold state or pool existing portraits first.
		/// </summary>
		public void RefreshDisplayedPlaceholders()
		{
			for (int i = 0; i < this.PortraitPlaceholders.Count; i++)
			{
				this.PortraitPlaceholders[i].Refresh();

				if (!this.PortraitPlaceholders[i].Displayed)
				{
					continue;
				}

				VillagerWorkAbilityPortrait villagerWorkAbilityPortrait = this.FindVillagerWorkAbilityPortrait(this.PortraitPlaceholders[i].transform);
				this.VillagerWorkAbilityPortraits.Add(this.PortraitPlaceholders[i].Villager.Id, villagerWorkAbilityPortrait);
				villagerWorkAbilityPortrait.gameObject.SetActive(true);
				villagerWorkAbilityPortrait.ChangeVillager(this.PortraitPlaceholders[i].Villager);
				villagerWorkAbilityPortrait.Refresh();
			}
		}

		/// <summary>
		/// Run on every scroll change; placeholders that change visibility raise their show and
		/// hide events, which reach UpdateHiddenPortraits and UpdateShownPortraits.
		/// </summary>
		private void RefreshDisplayedPortraits()
		{
			for (int i = 0; i < this.PortraitPlaceholders.Count; i++)
			{
				this.PortraitPlaceholders[i].CheckVisibility();
			}
		}

		public void LaunchBirthAnimation(Villager villager)
		{
			this.birthAnimation.LaunchAnimation();
		}

		/// <summary>
		/// Pushes the portrait onto the stack, removes its entry by the villager it still holds,
		/// then clears that villager and deactivates it; removal must happen before
		/// ChangeVillager(null).
		/// </summary>
		public void SetPortraitInPool(VillagerWorkAbilityPortrait villagerWorkAbilityPortrait)
		{
			this.VillagerWorkAbilityPortraitsPooled.Push(villagerWorkAbilityPortrait);
			this.VillagerWorkAbilityPortraits.Remove(villagerWorkAbilityPortrait.PortraitVillager.Id);
			villagerWorkAbilityPortrait.ChangeVillager(null);
			villagerWorkAbilityPortrait.gameObject.SetActive(false);
		}

		/// <summary>
		/// The foldable is initialised before the first Refresh, which reads the fold state.
		/// Villagers already alive are hooked here, since OnVillagerAdded only covers later
		/// additions.
		/// </summary>
		private void Start()
		{
			this.villagerFilterBarToggleFoldButton.FilterBarFoldable.Init();
			TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerAdded += this.AddRefreshToVillager;
			TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved += this.RemoveRefreshFromVillager;
			VillagersOwner.OnVillagerBirth += this.LaunchBirthAnimation;

			TPSingleton<TownManager>.Instance.VillagerOwner.VillagerGroups.OnGroupsChanged += this.Refresh;
			for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
			{
				this.AddRefreshToVillager(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i]);
			}

			TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged += this.Refresh;
			this.filtersList.AddRefreshListener(this.Refresh);
			this.filtersList.Init();
			// Deep copy so previousLayout keeps the initial filters rather than following
			// filtersList.
			this.previousLayout = (FiltersList) this.filtersList.DeepCopy();
			this.Refresh();
			Localizer.onLocalize += this.OnLocalize;
		}

		private void OnLocalize()
		{
			// Inactive displays are pool leftovers not bound to a current group, so they are
			// skipped.
			foreach (VillagerGroupDisplay villagerGroupDisplay in this.villagerGroupDisplayPooled)
			{
				if (!(villagerGroupDisplay.gameObject.activeSelf))
				{
					continue;
				}

				villagerGroupDisplay.OnLocalize();
			}
		}

		/// <summary>
		/// Subscribed to a placeholder's OnPortraitHide; returns that villager's portrait to the
		/// pool if one is assigned.
		/// </summary>
		public void UpdateShownPortraits(PortraitPlaceholder portraitPlaceholder)
		{
			if (this.VillagerWorkAbilityPortraits.ContainsKey(portraitPlaceholder.Villager.Id))
			{
				this.SetPortraitInPool(this.VillagerWorkAbilityPortraits[portraitPlaceholder.Villager.Id]);
			}
		}

		/// <summary>
		/// Subscribed to a placeholder's OnPortraitShow; the ContainsKey check avoids
		/// Dictionary.Add throwing when the villager already has a portrait.
		/// </summary>
		public void UpdateHiddenPortraits(PortraitPlaceholder portraitPlaceholder)
		{
			if (!this.VillagerWorkAbilityPortraits.ContainsKey(portraitPlaceholder.Villager.Id))
			{
				VillagerWorkAbilityPortrait villagerWorkAbilityPortrait = FindVillagerWorkAbilityPortrait(portraitPlaceholder.transform);
				this.VillagerWorkAbilityPortraits.Add(portraitPlaceholder.Villager.Id, villagerWorkAbilityPortrait);
				villagerWorkAbilityPortrait.gameObject.SetActive(true);
				villagerWorkAbilityPortrait.ChangeVillager(portraitPlaceholder.Villager);
				villagerWorkAbilityPortrait.Refresh();
			}
		}
	}
}
