/*
 * Drives the foldable journal panel. It filters the town journal's entries, shows them in a pool
 * of reusable rows with month headers, and keeps the localized fonts and labels in step with the
 * fold state. New entries only flag a refresh, which LateUpdate performs at most once per frame,
 * while filter changes refresh at once. Opening listed popups forces the panel folded and the
 * dating popup hides it; when a popup starts closing with none left open, the player's fold states
 * are restored. Init must run before the subscriptions in Start, because it builds the popup list
 * they iterate.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;

using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Generic.Tween;
using Kingdom.Run.Timing;
using Kingdom.Run.Town.TownJournal.TownJournalHUD.Filter;
using Sirenix.OdinInspector;

using TPLib;
using TPLib.Localization.Fonts;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD
{
	public class TownJournalHUD : SerializedMonoBehaviour
	{
		/// <summary>
		/// Pool of row objects. CheckEnoughEntries grows it, nothing here shrinks it, and rows
		/// beyond the filtered count are hidden.
		/// </summary>
		[SerializeField] private List<TownJournalHUDEntry> currentPanelEntries = new List<TownJournalHUDEntry>();
		[SerializeField] private FoldableObject foldablePart = null;
		[SerializeField] private FoldableObject filtersFoldablePart = null;
		[SerializeField] private TweenAlpha importancesCanvasGroup = null;
		[SerializeField] private TweenAlpha journalLabelCanvasGroup = null;
		[SerializeField] private TweenAlpha entriesLabelCanvasGroup = null;

		[SerializeField] private GameObject closeButton = null;

		[Header("Colors")]
		[SerializeField] private DataColorDictionary importanceColorDictionary = null;

		[Header("Panel EntriesCopy")]
		[SerializeField] private TownJournalHUDEntry panelEntryPrefab = null;
		[SerializeField] private RectTransform panelEntriesParent = null;
		[SerializeField] private DataColor textLinkNotColoredColor = null;

		[Header("Other")]
		[SerializeField] private ComplexFontLocalizedParent complexFontLocalizedParent = null;
		[Header("Filter")]
		[SerializeField] private TownJournalHUDFiltersList filtersList = new TownJournalHUDFiltersList();
		
		#region Fields
		/// <summary>
		/// Built in Init. Start and OnDestroy loop over it, so it is null until Init has run.
		/// </summary>
		private List<Popup> popupsTriggeringForceFold = null;

		public FoldableObject FoldablePart => foldablePart;
		public TownJournalTextLinkParser CurrentHoveredTextLinkParser { get; set; }
		public DataColorDictionary ImportanceColorDictionary => importanceColorDictionary;
		/// <summary>
		/// True only when none of the five listed popups is open.
		/// </summary>
		public bool CanClickOnTextLinks
		{
			get
			{
				return UILinker.Instance.ConstructionPopup.CurrentOpened == false
				       && UILinker.Instance.EventPopup.CurrentOpened == false
				       && UIApplicationLinker.Instance.OptionPopup.CurrentOpened == false
				       && UILinker.Instance.TutorialPopup.CurrentOpened == false
				       && UILinker.Instance.VictoryPopup.CurrentOpened == false;
			}
		}
		public DataColor TextLinkNotColoredColor => textLinkNotColoredColor;
		#endregion

		#region Local Tools

		private List<TownJournalEntry> filteredEntries = null;
		private bool initialized = false;

		/// <summary>
		/// Date of the last header shown; its Month decides whether the next row needs a header.
		/// </summary>
		private DateTime lastEntryDateTime;

		#endregion

		#region Refresh

		/// <summary>
		/// Set by FlagToRefresh and cleared by RefreshImmediately. Several entries added in one
		/// frame therefore cause a single rebuild.
		/// </summary>
		private bool mustTriggerRefresh = false;

		public void FlagToRefresh()
		{
			mustTriggerRefresh = true;
		}

		public void Hide()
		{
			// Does nothing if already hidden. Otherwise the filters fold only after the panel has
			// hidden.
			if (foldablePart.CurrentFoldState != FoldableObject.FoldState.Hidden)
			{
				TweenCallback callback = () =>
				{
					filtersFoldablePart.ForceFoldState(FoldableObject.FoldState.Fold);
				};

				foldablePart.ForceFoldState(FoldableObject.FoldState.Hidden, callback);
			}
		}   
		
		public void Fold()
		{
			// Steps run in sequence: the filters fold first, the main panel folds in their
			// callback, and the close button turns off once the main panel is done.
			TweenCallback callback = () =>
			{
				TweenCallback callback2 = () =>
				{
					closeButton.SetActive(false);
				};

				foldablePart.TryChangeFoldState(FoldableObject.FoldState.Fold, callback2);
			};

			filtersFoldablePart.TryChangeFoldState(FoldableObject.FoldState.Fold, callback);
		}
		
		public void ForceFold()
		{
			TweenCallback callback = () =>
			{
				TweenCallback callback2 = () =>
				{
					closeButton.SetActive(false);
				};

				foldablePart.ForceFoldState(FoldableObject.FoldState.Fold, callback2);
			};

			filtersFoldablePart.ForceFoldState(FoldableObject.FoldState.Fold, callback);
		}

		public void RefreshImmediately()
		{
			// While folded this returns before clearing mustTriggerRefresh, so LateUpdate keeps
			// retrying until the panel unfolds.
			if (foldablePart.CurrentFoldState == FoldableObject.FoldState.Fold) return;

			// FindAll keeps the journal's order. The loop below reads from the end, so the
			// journal's last matching entry lands in row 0.
			filteredEntries = TownManager.Instance.TownJournalOwner.Entries
				.FindAll(aJournalEntry => filtersList.AreTownJournalFiltersMatching(aJournalEntry));

			// Makes sure there is at least one row per filtered entry before rows are filled.
			CheckEnoughEntries();

			complexFontLocalizedParent.UnregisterChildren();

			bool mustHaveHeader = false;
			// Walks filteredEntries backwards. With 3 entries and 5 rows, rows 0 to 2 get entries
			// 2, 1 and 0, and rows 3 and 4 are hidden.
			int index = filteredEntries.Count - 1;

			for (int i = 0; i < currentPanelEntries.Count; i++)
			{
				if (index >= 0)
				{
					mustHaveHeader = false;
					
					// Row 0 always gets a header, and later rows get one when their Month differs
					// from the last header's. For example, entries dated March, March and February
					// give headers on rows 0 and 2.
					if (i == 0 || filteredEntries[index].DateTime.Month != lastEntryDateTime.Month)
					{
						mustHaveHeader = true;
						lastEntryDateTime = filteredEntries[index].DateTime;
					}
					
					currentPanelEntries[i].ChangeEntry(filteredEntries[index], mustHaveHeader);
					currentPanelEntries[i].Show();
					index--;
					
					// Visible rows are registered under the Entries key so the font localization
					// covers them; hidden rows are removed below.
					complexFontLocalizedParent.TryAddChild("Entries", currentPanelEntries[i].EntryText.gameObject);
					complexFontLocalizedParent.TryAddChild("Entries", currentPanelEntries[i].Separator.gameObject);
				}
				else
				{
					currentPanelEntries[i].Hide();
					
					complexFontLocalizedParent.TryRemoveChild("Entries", currentPanelEntries[i].EntryText.gameObject);
					complexFontLocalizedParent.TryRemoveChild("Entries", currentPanelEntries[i].Separator.gameObject);
				}
			}

			// Scrolls the list back to the top after a rebuild.
			panelEntriesParent.anchoredPosition = new Vector2(panelEntriesParent.anchoredPosition.x, 0f);
			
			// The key is set before converting, registering and refreshing, so all three act on
			// the Entries group.
			complexFontLocalizedParent.TargetKey = "Entries";
			complexFontLocalizedParent.TurnObjectsToILocalizedFont();
			complexFontLocalizedParent.RegisterChildren();
			complexFontLocalizedParent.RefreshChildren();

			mustTriggerRefresh = false;
		}
		
		protected void CheckEnoughEntries()
		{
			// When rows already outnumber entries nothing is added. For example, 4 rows and 7
			// entries add 3 rows.
			if (currentPanelEntries.Count > filteredEntries.Count) return;
			
			for (int i = currentPanelEntries.Count; i < filteredEntries.Count; i++)
			{
				currentPanelEntries
					.Add(Instantiate(panelEntryPrefab, panelEntriesParent));
			}
		}
		
		#endregion

		#region Init

		protected void Init()
		{
			// Guard so that repeated calls do not subscribe twice.
			if (initialized) return;

			foldablePart.OnFoldStateChanged += RefreshContentToDisplay;
            InitFilters();
            InitPopupsTriggeringForceFold();

            // First fill of the rows; it does nothing if the panel starts folded.
            RefreshImmediately();

            CurrentHoveredTextLinkParser = null;

			initialized = true;
		}

		/// <summary>
		/// Folded shows only the journal label; Unfold and PartiallyUnfold show the importance and
		/// entries labels; Hidden shows none. The font registration switches to the Label group
		/// when folded and to the Entries group otherwise.
		/// </summary>
		private void RefreshContentToDisplay(FoldableObject.FoldState state)
		{
			journalLabelCanvasGroup.Display(state == FoldableObject.FoldState.Fold, false);
			importancesCanvasGroup.Display(state == FoldableObject.FoldState.Unfold || state == FoldableObject.FoldState.PartiallyUnfold, false);
			entriesLabelCanvasGroup.Display(state == FoldableObject.FoldState.Unfold
			                                || state == FoldableObject.FoldState.PartiallyUnfold, false);
			closeButton.SetActive(state != FoldableObject.FoldState.Fold && state != FoldableObject.FoldState.Hidden);

			if (state == FoldableObject.FoldState.Fold)
			{
				complexFontLocalizedParent.TargetKey = "Entries";
				complexFontLocalizedParent.UnregisterChildren();

				complexFontLocalizedParent.TargetKey = "Label";
				complexFontLocalizedParent.RegisterChildren();
				complexFontLocalizedParent.RefreshChildren();
			}
			else
			{
				complexFontLocalizedParent.TargetKey = "Entries";
				complexFontLocalizedParent.RegisterChildren();
				complexFontLocalizedParent.RefreshChildren();

				complexFontLocalizedParent.TargetKey = "Label";
				complexFontLocalizedParent.UnregisterChildren();
			}
		}

		protected void InitFilters()
		{
			filtersList.Init();
			filtersList.AddRefreshListener(RefreshImmediately);
		}

		#endregion

		#region Updates

		/// <summary>
		/// Deferring the rebuild to LateUpdate lets entries added during the frame's updates appear
		/// in one refresh. The hovered link is updated every frame.
		/// </summary>
		protected void LateUpdate()
		{
			if (CurrentHoveredTextLinkParser != null)
			{
				CurrentHoveredTextLinkParser.UpdateHoveredTextLink();
			}
			
			if (mustTriggerRefresh)
			{
				RefreshImmediately();
			}
		}

		#endregion

		#region Listeners

		protected void Start()
		{
			Init();

			// The journal subscription needs a TownManager; without one no entries arrive.
			if (TownManager.Exist())
			{
				TownManager.Instance.TownJournalOwner.OnEntryAdded += FlagToRefresh;
			}

			if (popupsTriggeringForceFold.Count > 0)
			{
				for (int i = 0; i < popupsTriggeringForceFold.Count; i++)
				{
					popupsTriggeringForceFold[i].OnPopupOpened += ForceFold;
					popupsTriggeringForceFold[i].OnPopupStartClosing += CheckRestorePlayerFoldStateOnClosePopup;
				}
			} 

			if (TownManager.Exist())
			{
				UILinker.Instance.DatingPopup.OnPopupOpened += Hide;
				UILinker.Instance.DatingPopup.OnPopupStartClosing += CheckRestorePlayerFoldStateOnClosePopup;
			}
		}

		/// <summary>
		/// Undoes the subscriptions made in Start and Init. The popup ones are removed only while
		/// UILinker still exists.
		/// </summary>
		protected void OnDestroy()
		{
			if (TownManager.Exist())
			{
				TownManager.Instance.TownJournalOwner.OnEntryAdded -= FlagToRefresh;
			}

			foldablePart.OnFoldStateChanged -= RefreshContentToDisplay;
			filtersList?.RemoveRefreshListener(RefreshImmediately);

			if (UILinker.Exist())
			{
				if (popupsTriggeringForceFold.Count > 0)
				{
					for (int i = 0; i < popupsTriggeringForceFold.Count; i++)
					{
						popupsTriggeringForceFold[i].OnPopupOpened -= ForceFold;
						popupsTriggeringForceFold[i].OnPopupStartClosing -= CheckRestorePlayerFoldStateOnClosePopup;
					}
				} 
				
				UILinker.Instance.DatingPopup.OnPopupOpened -= Hide;
				UILinker.Instance.DatingPopup.OnPopupStartClosing -= CheckRestorePlayerFoldStateOnClosePopup;
			}
		}
		#endregion

		private void CheckRestorePlayerFoldStateOnClosePopup()
		{
			// Restores only when Popup.OpenedPopup is empty at this moment. The filters are
			// restored in the main panel's callback, after the panel itself.
			if (Popup.OpenedPopup.Count == 0)
			{
				TweenCallback callback = () =>
				{
					filtersFoldablePart.RestorePlayerFoldState();
				};
				
				foldablePart.RestorePlayerFoldState(callback);
			}
		}
		
		private void InitPopupsTriggeringForceFold()
		{
			// These six popups force-fold the panel; the dating popup is wired separately in Start
			// and hides the panel instead.
			popupsTriggeringForceFold = new List<Popup>
			{
				UILinker.Instance.CastlePopup,
				UILinker.Instance.HousePopup,
				UILinker.Instance.NeighbourhoodPopup,
				UILinker.Instance.ObjectivePopup,
				UILinker.Instance.TutorialPopup,
				UILinker.Instance.VillagerPopup
			};
		}
	}
}
