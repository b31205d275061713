/*
 * Displays one tutorial entry as a positioned box with its localized title, description, n/total
 * progress and prompts to continue or skip. A caller sets the entry with SetEntry and then calls
 * Show. Show anchors the DirectedFollowElement to the entry's matching anchor display, subscribes
 * to the confirm, confirm-started and skip input events, and refreshes. The box starts transparent
 * and becomes visible and interactive only after the layout pass. Confirm completes the entry
 * through its sequence, skip ends the whole sequence, and Hide unsubscribes, clears the entry and
 * deactivates the object.
 */
namespace Kingdom.Run.Tutorial.Display {
	using Kingdom.Application.Input;
	using Kingdom.Application.Localisation;
	using Kingdom.Run.Tutorial;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using TMPro;
	using TPLib;
	using TPLib.Localization;
	using TPLib.UI;
	using TPLib.Yield;
	using UnityEngine;
	using UnityEngine.InputSystem;
	using UnityEngine.UI;

	public class TutorialBox : DynamicLocalizedMonoBehaviour {
		public event Action OnEntryShown = () => { };
		public event Action OnEntryCompleted = () => { };
		public event Action OnSequenceSkipped = () => { };

		[SerializeField] private RectTransform rootRectTransform = default;
		[SerializeField] private CanvasGroup canvasGroup = default;
		[SerializeField] private DirectedFollowElement followElement = default;

		[Header("Texts")]
		[SerializeField] private TextMeshProUGUI titleText = default;
		[SerializeField] private TextMeshProUGUI descriptionText = default;
		[SerializeField] private TextMeshProUGUI sequenceProgressText = default;
		[SerializeField] private TextMeshProUGUI clickToSkipSequenceText = default;
		[SerializeField] private TextMeshProUGUI clickToContinueText = default;

		[Header("Arrows")]
		[SerializeField] private CanvasGroup arrowsCanvasGroup = default;

		[Header("Input")]
		[SerializeField] private InputActionReference skipSequenceInputActionReference = default;

		private Coroutine delayedRefreshCoroutine;
		private bool isSequenceLastEntry;
		/// <summary>
		/// Set by the confirm-started event and cleared in Show, so a confirm that completes with
		/// no start seen since Show does not complete the entry.
		/// </summary>
		private bool confirmInputActionStarted;

		public ITutorialBoxSettings Settings => LinkedEntry?.TutorialBoxSettings;

		public virtual bool CanCompleteEntryOnClick => Displayed && Settings != null && Settings.CanCompleteEntryOnClick;
		public virtual bool CanSkipSequenceOnClick => Displayed && Settings != null && Settings.CanSkipSequenceOnAction;
		public virtual bool MustDisplayArrow => Settings != null && Settings.MustDisplayArrows;

		public bool Displayed { get; protected set; }
		public TutorialEntry LinkedEntry { get; protected set; }

		public void SetEntry(TutorialEntry entry) {
			// Reassigning the same non-null entry does nothing; passing null always clears the
			// entry.
			if (entry != null && LinkedEntry == entry) {
				return;
			}
			LinkedEntry = entry;
		}

		public virtual void Hide() {
			if (!Displayed) {
				return;
			}

			RemoveInputActionEvents();
			// Clearing the entry lets TutorialBoxDisplayer's pool lookup, which looks for boxes
			// with no entry, reuse this box.
			LinkedEntry = null;
			SetCanvasInteractable(false);
			gameObject.SetActive(false);
			Displayed = false;
			OnHide();
		}

		public virtual void Show() {
			if (Displayed) {
				return;
			}

			confirmInputActionStarted = false;
			// Stays transparent until RefreshLayout or RefreshLayoutDelayed sets alpha back to 1
			// after positioning.
			canvasGroup.alpha = 0f;
			gameObject.SetActive(true);
			Displayed = true;
			AddInputActionEvents();

			if (LinkedEntry != null) {
				var anchorDisplay = LinkedEntry.TutorialBoxAnchor.GetMatchingAnchorDisplay(LinkedEntry);
				if (anchorDisplay != null) {
					followElement.ChangeFollowDatas(anchorDisplay.FollowData);
					followElement.ChangeDirection(anchorDisplay.Direction);

					if (followElement is TutorialBoxDirectedFollowElement tutoFollowElement) {
						tutoFollowElement.RefreshWorldCamera();

						// For a right-facing box with arrows, alignment depends on which half of
						// the screen the box is on. On a 1920-pixel-wide screen, x = 400 is at or
						// below 960 and gives alignment 1, while x = 1500 gives 0.
						if (tutoFollowElement.Direction == Direction.Right && LinkedEntry.TutorialBoxSettings.MustDisplayArrows) {
							if (followElement.RectTransform.position.x <= Screen.width / 2f) {
								followElement.ChangeTooltipAlignment(1f);
							}
							else {
								followElement.ChangeTooltipAlignment(0f);
							}
						}
					}

					// In every other case the anchor display's own alignment is used.
					if (followElement.Direction != Direction.Right || !LinkedEntry.TutorialBoxSettings.MustDisplayArrows) {
						followElement.ChangeTooltipAlignment(anchorDisplay.Alignment);
					}
				}
			}

			Refresh();
			OnDisplay();
		}

		protected virtual void AddInputActionEvents() {
			if (InputActionManager.Exist()) {
				InputActionManager.Instance.OnConfirmPerformed += OnTriggerCompleteEntry;
				InputActionManager.Instance.OnConfirmStarted += OnConfirmInputActionStarted;
				InputActionManager.Instance.OnSkipPerformed += OnTriggerSkipEntry;
			}
		}

		protected void OnConfirmInputActionStarted() {
			confirmInputActionStarted = true;
		}

		protected virtual void OnDisplay() {
			OnEntryShown();
		}

		protected virtual void OnHide() {
		}

		protected virtual void OnTriggerCompleteEntry() {
			if (CanCompleteEntryOnClick) {
				if (confirmInputActionStarted) {
					confirmInputActionStarted = false;
					SetCanvasInteractable(false);
					// Input is unsubscribed before the sequence is told, so further confirm
					// presses do not reach this box until it is shown again.
					RemoveInputActionEvents();
					LinkedEntry.LinkedSequence.SetCurrentEntryComplete(LinkedEntry);
					OnEntryCompleted();
				}
			}
		}

		protected virtual void OnTriggerSkipEntry() {
			if (CanSkipSequenceOnClick) {
				SetCanvasInteractable(false);
				RemoveInputActionEvents();
				LinkedEntry.LinkedSequence.SkipSequence();
				OnSequenceSkipped();
			}
		}

		protected void Refresh() {
			RefreshContent();

			// Only one delayed layout pass runs at a time. An inactive object cannot start
			// coroutines, so in that case the layout is rebuilt right away and the box is shown at
			// once.
			if (delayedRefreshCoroutine == null) {
				if (gameObject.activeInHierarchy) {
					delayedRefreshCoroutine = StartCoroutine(RefreshLayoutDelayed());
				}
				else {
					RefreshLayout(showInstantly: true);
				}
			}
		}

		protected virtual void RefreshContent() {
			if (LinkedEntry != null) {
				titleText.text = Localizer.Get(LinkedEntry.TitleLocaKey);
				descriptionText.text = Localizer.Get(LinkedEntry.DescriptionLocaKey);
				clickToSkipSequenceText.text = Localizer.Format("TutorialBox_SkipSequence", InputMapManager.GetLocalizedDisplayString(skipSequenceInputActionReference));
				// Must run before the click-to-continue text below, because it sets
				// isSequenceLastEntry, which chooses between the close and continue prompts.
				RefreshSequenceProgressText();

				if (LinkedEntry.OverrideClickToContinueText) {
					clickToContinueText.text = Localizer.Get(LinkedEntry.OverridenClickToContinueText);
				}
				else {
					if (isSequenceLastEntry) {
						clickToContinueText.text = Localizer.Get("TutorialBox_ClickToClose");
					}
					else {
						clickToContinueText.text = Localizer.Get("TutorialBox_ClickToContinue");
					}
				}

				// The formatter is given the entry first, then may rewrite the already localized
				// description and prompt.
				if (LinkedEntry.TextFormatting != null) {
					LinkedEntry.TextFormatting.LinkedTutorialEntry = LinkedEntry;
					if (LinkedEntry.TextFormatting.ParseDescription) {
						descriptionText.text = LinkedEntry.TextFormatting.FormatText(descriptionText.text);
					}

					if (LinkedEntry.TextFormatting.ParseClickToContinue) {
						clickToContinueText.text = LinkedEntry.TextFormatting.FormatText(clickToContinueText.text);
					}
				}

				arrowsCanvasGroup.alpha = MustDisplayArrow ? 1f : 0f;
			}
		}

		protected virtual void RefreshSequenceProgressText() {
			// IndexOf gives -1 if the entry is not in its sequence, which shows 0/N. Example: with
			// three entries and this one at index 2, the text is 3/3 and the entry is marked last.
			var currentIndex = Array.IndexOf(LinkedEntry.LinkedSequence.Entries, LinkedEntry);
			isSequenceLastEntry = (currentIndex + 1) == LinkedEntry.LinkedSequence.Entries.Length;
			sequenceProgressText.text = string.Format(@"{0}/{1}", currentIndex + 1, LinkedEntry.LinkedSequence.Entries.Length);
		}

		/// <summary>
		/// A language change only redoes the texts, without a new layout pass.
		/// </summary>
		protected override void RefreshText() {
			RefreshContent();
		}

		protected virtual void RemoveInputActionEvents() {
			if (InputActionManager.Exist()) {
				InputActionManager.Instance.OnConfirmPerformed -= OnTriggerCompleteEntry;
				InputActionManager.Instance.OnConfirmStarted -= OnConfirmInputActionStarted;
				InputActionManager.Instance.OnSkipPerformed -= OnTriggerSkipEntry;
			}
		}

		protected virtual void SetCanvasInteractable(bool isInteractable) {
			canvasGroup.blocksRaycasts = isInteractable;
			canvasGroup.interactable = isInteractable;
		}

		private void OnDisable() {
			// Disabling stops the coroutine, so its handle is cleared to let the next Refresh
			// start a new one.
			delayedRefreshCoroutine = null;
			followElement.StopUseBy(this);
		}

		private void OnEnable() {
			followElement.StartUseBy(this);
		}

		private void RefreshLayout(bool showInstantly = false) {
			LayoutRebuilder.ForceRebuildLayoutImmediate(rootRectTransform);

			// Only follow data without AlwaysFollow is positioned here, once per layout pass.
			if (followElement != null && !followElement.CurrentFollowDatas.AlwaysFollow) {
				followElement.AutoMove();
			}

			if (showInstantly) {
				canvasGroup.alpha = 1f;
				SetCanvasInteractable(isInteractable: true);
			}
		}

		/// <summary>
		/// The body up to the yield runs as soon as the coroutine starts: it rebuilds, fades in,
		/// reports the position and allows input. A right-facing box reports its position once more
		/// after the frame ends.
		/// </summary>
		private IEnumerator RefreshLayoutDelayed() {
			RefreshLayout();
			canvasGroup.alpha = 1f;
			followElement.TriggerOnPositionChanged();
			delayedRefreshCoroutine = null;
			SetCanvasInteractable(isInteractable: true);

			if (followElement.Direction == Direction.Right) {
				yield return SharedYields.WaitForEndOfFrame;
				followElement.TriggerOnPositionChanged();
			}
		}
	}
} // namespace Kingdom.Run.Tutorial.Display
