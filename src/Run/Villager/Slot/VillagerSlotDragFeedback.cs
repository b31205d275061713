/*
 * Base for visual feedback on a slot while a villager portrait is dragged. It finds the parent
 * slot display at Start, then subscribes to changes of the dragged portrait's villager. Inside a
 * popup it subscribes only while the popup is open; otherwise it stays subscribed until destroyed.
 * Subclasses decide in ReactToDrag what to show. They can also play a reusable size tween that
 * grows the rect from minSize to bigSize and settles at normalSize.
 */
using DG.Tweening;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using TPLib;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Villager.Slot
{
	public abstract class VillagerSlotDragFeedback : SerializedMonoBehaviour
	{
		[SerializeField] RectTransform rectTransform = null;
		[SerializeField] Vector2 minSize = Vector2.zero;
		[SerializeField] Vector2 normalSize = Vector2.zero;
		[SerializeField] Vector2 bigSize = Vector2.zero;
		[FormerlySerializedAs("tweenDuration")]
		[SerializeField] float firstPartTweenDuration = .25f;
		[FormerlySerializedAs("tweenDuration")]
		[SerializeField] float secondPartTweenDuration = .25f;
		[FormerlySerializedAs("easing")]
		[SerializeField] Ease firstPartEasing = Ease.Unset;
		[FormerlySerializedAs("easing")]
		[SerializeField] Ease secondPartEasing = Ease.Unset;
		/// <summary>
		/// Stays null when no parent slot display exists, which also turns off subscription and
		/// cleanup.
		/// </summary>
		protected VillagerSlotDisplay SlotDisplay { get; set; }
		Sequence sequence = null;

		protected abstract void ReactToDrag(Villager draggedVillager);

		[ContextMenu("Play Tween")]
		protected void PlayDisplayTween()
		{
			if (rectTransform == null)
			{
				return;
			}

			// Snapping to minSize before restarting avoids a visible jump from whatever size the
			// last run left.
			rectTransform.sizeDelta = minSize;
			sequence?.Restart(true);
		}

		protected virtual void Start()
		{
			SlotDisplay = GetComponentInParent<VillagerSlotDisplay>();
			// Returning here also skips building the sequence, so PlayDisplayTween would only set
			// the size.
			if (SlotDisplay == null)
			{
				return;
			}

			Popup popup = GetComponentInParent<Popup>();
			if (popup != null)
			{
				// Subscribes on open and unsubscribes when closing starts, so a closing popup no
				// longer reacts to drags.
				popup.OnPopupOpened += AddDragEvent;
				popup.OnPopupStartClosing += RemoveDragEvent;
			}
			else
			{
				AddDragEvent();
			}

			RebuildSequence();
		}

		[ContextMenu("Rebuild Sequences")]
		protected void RebuildSequence()
		{
			// The sequence is paused and not auto-killed so it can be restarted on every drag; the
			// first step snaps to minSize in 0.01 s, then grows to bigSize and eases to
			// normalSize.
			sequence = DOTween.Sequence();
			sequence
				.SetAutoKill(false)
				.Pause()
				.Append(rectTransform.DOSizeDelta(minSize, .01f))
				.Append(rectTransform.DOSizeDelta(bigSize, firstPartTweenDuration).SetEase(firstPartEasing))
				.Append(rectTransform.DOSizeDelta(normalSize, secondPartTweenDuration).SetEase(secondPartEasing));
		}

		protected virtual void OnDestroy()
		{
			if (SlotDisplay == null)
			{
				return;
			}

			// The popup is looked up again here, since no reference is kept from Start.
			Popup popup = GetComponentInParent<Popup>();
			if (popup != null)
			{
				popup.OnPopupOpened -= AddDragEvent;
				popup.OnPopupStartClosing -= RemoveDragEvent;
			}

			// Removing a handler that is not subscribed has no effect, so this is harmless when
			// the popup already unsubscribed it.
			RemoveDragEvent();
		}

		private void AddDragEvent() => TPSingleton<UILinker>.Instance.DraggedPortrait.OnPortraitVillagerChanged += ReactToDrag;
		private void RemoveDragEvent() => TPSingleton<UILinker>.Instance.DraggedPortrait.OnPortraitVillagerChanged -= ReactToDrag;
	}
}
