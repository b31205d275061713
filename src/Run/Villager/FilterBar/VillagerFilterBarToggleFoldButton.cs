/*
 * Drives the filter bar's fold state (Unfold, Fold, Hidden) from a button, a dev console command
 * and other popups' open, close and tab events, and swaps the button icon whenever the foldable
 * reports a new state. Folding or hiding passes the foldable a callback that returns every
 * work-ability portrait on the filter bar to its pool. Unfolding asks the filter bar to reassign
 * portraits to displayed placeholders. It also supplies a tooltip word naming the next click's
 * action.
 */
namespace Kingdom.Run.Villager.FilterBar
{
	using DG.Tweening;
	using Kingdom.Application.Generic;
	using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
	using Sirenix.OdinInspector;
	using System;
	using System.Linq;
	using TPLib;
	using TPLib.Debugging.Console;
	using TPLib.UI.Tooltips.TooltipClassInterface;
	using UnityEngine;
	using UnityEngine.UI;

	public partial class VillagerFilterBarToggleFoldButton : SerializedMonoBehaviour, ITooltipSingleWordClient
	{
		public FoldableObject.FoldState CurrentFoldState => this.filterBarFoldable.CurrentFoldState;

		public FoldableObject FilterBarFoldable => this.filterBarFoldable;

		[SerializeField]
		private Image closeImage;

		[SerializeField]
		private Image unfoldImage;

		[SerializeField]
		private FoldableObject filterBarFoldable;

		[SerializeField]
		private string foldTooltipLocaKey;

		[SerializeField]
		private string unfoldTooltipLocaKey;

		/// <summary>
		/// Hidden and Fold both unfold; Unfold folds. Other values do nothing.
		/// </summary>
		public void ToggleFoldState()
		{
			switch (this.filterBarFoldable.CurrentFoldState)
			{
				case FoldableObject.FoldState.Hidden:
				case FoldableObject.FoldState.Fold:
					this.Unfold();
					break;
				case FoldableObject.FoldState.Unfold:
					this.Fold();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Only Fold leads to unfold. From Hidden the call goes to Fold, which returns early, so a
		/// hidden bar stays hidden.
		/// </summary>
		public void ToggleVillagerBarAutoHideForVillagerPopup()
		{
			if (this.filterBarFoldable.CurrentFoldState == FoldableObject.FoldState.Fold)
			{
				this.Unfold();
				return;
			}

			this.Fold();
		}

		/// <summary>
		/// Already hidden means no state change is requested and no portraits are pooled.
		/// </summary>
		private void Hide()
		{
			if (this.filterBarFoldable.CurrentFoldState == FoldableObject.FoldState.Hidden)
			{
				return;
			}

			VillagerFilterBar villagerFilterBar = TPSingleton<UILinker>.Instance.VillagerFilterBar;

			// Handed to TryChangeFoldState as a TweenCallback; it walks from the last index down
			// because each SetPortraitInPool removes the entry being visited.
			TweenCallback hideVillagerWorkAbilityPortraits = () =>
			{
				for (int i = villagerFilterBar.VillagerWorkAbilityPortraits.Count - 1; i >= 0; i--)
				{
					if (!villagerFilterBar.VillagerWorkAbilityPortraitsPooled.Contains(villagerFilterBar.VillagerWorkAbilityPortraits.ElementAt(i).Value))
					{
						villagerFilterBar.SetPortraitInPool(villagerFilterBar.VillagerWorkAbilityPortraits.ElementAt(i).Value);
					}
				}
			};
			this.filterBarFoldable.TryChangeFoldState(FoldableObject.FoldState.Hidden, hideVillagerWorkAbilityPortraits);
		}

		/// <summary>
		/// A hidden bar is left hidden rather than folded.
		/// </summary>
		private void Fold()
		{
			if (this.filterBarFoldable.CurrentFoldState == FoldableObject.FoldState.Fold ||
				this.filterBarFoldable.CurrentFoldState == FoldableObject.FoldState.Hidden)
			{
				return;
			}

			VillagerFilterBar villagerFilterBar = TPSingleton<UILinker>.Instance.VillagerFilterBar;

			TweenCallback hideVillagerWorkAbilityPortraits = () =>
			{
				for (int i = villagerFilterBar.VillagerWorkAbilityPortraits.Count - 1; i >= 0; i--)
				{
					if (!villagerFilterBar.VillagerWorkAbilityPortraitsPooled.Contains(villagerFilterBar.VillagerWorkAbilityPortraits.ElementAt(i).Value))
					{
						villagerFilterBar.SetPortraitInPool(villagerFilterBar.VillagerWorkAbilityPortraits.ElementAt(i).Value);
					}
				}
			};
			this.filterBarFoldable.TryChangeFoldState(FoldableObject.FoldState.Fold, hideVillagerWorkAbilityPortraits);
		}

		private void Unfold()
		{
			if (this.filterBarFoldable.CurrentFoldState == FoldableObject.FoldState.Unfold)
			{
				return;
			}

			// The filter bar only assigns portraits in Refresh while unfolded, so placeholders are
			// refreshed here to fill them after unfolding.
			this.filterBarFoldable.TryChangeFoldState(FoldableObject.FoldState.Unfold);
			TPSingleton<UILinker>.Instance.VillagerFilterBar.RefreshDisplayedPlaceholders();
		}

		/// <summary>
		/// closeImage shows only while unfolded; Fold and Hidden both show unfoldImage.
		/// </summary>
		protected void Refresh(FoldableObject.FoldState newFoldState)
		{
			if (newFoldState == FoldableObject.FoldState.Unfold)
			{
				this.closeImage.enabled = true;
				this.unfoldImage.enabled = false;
			}
			else
			{
				this.closeImage.enabled = false;
				this.unfoldImage.enabled = true;
			}
		}

		private void OnDestroy()
		{
			this.filterBarFoldable.OnFoldStateChanged -= this.Refresh;

			// Popup handlers are removed only while UILinker still exists, since every one is
			// reached through that singleton.
			if (TPSingleton<UILinker>.Exist())
			{
				TPSingleton<UILinker>.Instance.DatingPopup.DatingPopupTabsGroup.OnGoToSingleTab -= this.Unfold;
				TPSingleton<UILinker>.Instance.DatingPopup.DatingPopupTabsGroup.OnGoToMatchmakingTab -= this.Hide;
				TPSingleton<UILinker>.Instance.DatingPopup.DatingPopupTabsGroup.OnGoToMeetingTab -= this.Hide;
				TPSingleton<UILinker>.Instance.NeighbourhoodPopup.OnPopupOpened -= this.Fold;
				TPSingleton<UILinker>.Instance.NeighbourhoodPopup.OnPopupStartClosing -= this.Unfold;
				TPSingleton<UILinker>.Instance.ObjectivePopup.OnPopupOpened -= this.Fold;
				TPSingleton<UILinker>.Instance.ObjectivePopup.OnPopupStartClosing -= this.Unfold;
				TPSingleton<UILinker>.Instance.TutorialPopup.OnPopupOpened -= this.Fold;
				TPSingleton<UILinker>.Instance.TutorialPopup.OnPopupStartClosing -= this.Unfold;
				TPSingleton<UILinker>.Instance.MovingInPopup.OnPopupOpened -= this.Hide;
				TPSingleton<UILinker>.Instance.MovingInPopup.OnPopupStartClosing -= this.Unfold;
			}
		}

		private void Start()
		{
			// Dating single tab and the closing of the neighbourhood, objective, tutorial and
			// moving-in popups unfold the bar; the other dating tabs and the moving-in popup hide
			// it; the remaining popups fold it.
			TPSingleton<UILinker>.Instance.DatingPopup.DatingPopupTabsGroup.OnGoToSingleTab += this.Unfold;
			TPSingleton<UILinker>.Instance.DatingPopup.DatingPopupTabsGroup.OnGoToMatchmakingTab += this.Hide;
			TPSingleton<UILinker>.Instance.DatingPopup.DatingPopupTabsGroup.OnGoToMeetingTab += this.Hide;
			TPSingleton<UILinker>.Instance.NeighbourhoodPopup.OnPopupOpened += this.Fold;
			TPSingleton<UILinker>.Instance.NeighbourhoodPopup.OnPopupStartClosing += this.Unfold;
			TPSingleton<UILinker>.Instance.ObjectivePopup.OnPopupOpened += this.Fold;
			TPSingleton<UILinker>.Instance.ObjectivePopup.OnPopupStartClosing += this.Unfold;
			TPSingleton<UILinker>.Instance.TutorialPopup.OnPopupOpened += this.Fold;
			TPSingleton<UILinker>.Instance.TutorialPopup.OnPopupStartClosing += this.Unfold;
			TPSingleton<UILinker>.Instance.MovingInPopup.OnPopupOpened += this.Hide;
			TPSingleton<UILinker>.Instance.MovingInPopup.OnPopupStartClosing += this.Unfold;
		}

		private void Awake()
		{
			// Subscribed in Awake, before any Start, so the icon follows the state set when
			// VillagerFilterBar.Start initialises the foldable.
			this.filterBarFoldable.OnFoldStateChanged += this.Refresh;
		}

		[DevConsoleCommand("VillagerFilterBarToggleFoldButton")]
		public static void DBG_VillagerFilterBarToggleFoldButton()
		{
			if (TPSingleton<UILinker>.Exist())
			{
				TPSingleton<UILinker>.Instance.VillagerFilterBar.FoldButton.ToggleFoldState();
			}
		}

		/// <summary>
		/// Starts with an empty handler so raising it needs no null check.
		/// </summary>
		public event Action OnRefreshTooltip = () => { };

		public bool CanDisplayTooltip()
		{
			return true;
		}

		/// <summary>
		/// Names the action the next click performs: fold when unfolded, unfold otherwise.
		/// </summary>
		public string GetWord()
		{
			return TPLib.Localization.Localizer.Get(this.filterBarFoldable.CurrentFoldState == FoldableObject.FoldState.Unfold ? this.foldTooltipLocaKey : this.unfoldTooltipLocaKey);
		}
	}
}
