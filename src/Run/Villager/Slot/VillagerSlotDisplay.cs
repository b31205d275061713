/*
 * Base UI component for a slot that shows one villager. It binds to a VillagerSlot model,
 * subscribes to its villager-change event, and refreshes the portrait and remove button when that
 * event fires. It then re-raises the change to its own listeners, such as slot feedback
 * components. It also sets itself as the drop target while a portrait drag hovers over it.
 * Subclasses decide how a dropped villager is applied.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager.Identity.Portrait;
using TPLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Slot
{
	public abstract class VillagerSlotDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public VillagerSlot VillagerSlot { get; protected set; }
		public VillagerPortraitPanel VillagerPortraitPanel => portraitPanel;
		/// <summary>
		/// Starts with an empty handler, so it can be invoked without a null check.
		/// </summary>
		public event Action<Villager> OnVillagerChanged = villager => { };

		protected Button RemoveVillagerButton { get; private set; }
		protected Image RemoveVillagerImage => removeVillagerImage;

		[SerializeField] VillagerPortraitPanel portraitPanel = null;
		[FormerlySerializedAs("removeVillagerButton")]
		[SerializeField] Image removeVillagerImage = null;

		public virtual bool CanDrop(Villager droppedVillager)
		{
			// Rejects a missing villager, an unbound slot, and the villager already in the slot,
			// then defers to the slot's own CanPopulate rule.
			return droppedVillager != null && VillagerSlot != null && VillagerSlot.Villager != droppedVillager && VillagerSlot.CanPopulate(droppedVillager);
		}

		/// <summary>
		/// Unsubscribing from the old slot before subscribing to the new one stops a replaced slot
		/// from still triggering refreshes here; passing the current slot again does nothing.
		/// </summary>
		public virtual void ChangeVillagerSlot(VillagerSlot newSlot)
		{
			if (newSlot == VillagerSlot)
			{
				return;
			}

			if (VillagerSlot != null)
			{
				VillagerSlot.OnVillagerChanged -= RefreshOnVillagerChanged;
			}

			if (newSlot != null)
			{
				newSlot.OnVillagerChanged += RefreshOnVillagerChanged;
			}

			VillagerSlot = newSlot;
		}

		public virtual void Hide()
		{
			// The cast selects the villager overload, so this clears the portrait but leaves the
			// slot binding and its subscription in place.
			ChangeVillagerSlot((Villager)null);
		}

		public abstract bool DropVillager(Villager droppedVillager);

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			// Pointer events only change the drag target while a portrait is being dragged.
			if (TPSingleton<UILinker>.Instance.DraggedPortrait.IsDragging)
			{
				TPSingleton<UILinker>.Instance.DraggedPortrait.TargetSlot = this;
			}
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			if (TPSingleton<UILinker>.Instance.DraggedPortrait.IsDragging)
			{
				TPSingleton<UILinker>.Instance.DraggedPortrait.TargetSlot = null;
			}
		}

		public virtual void OnRemoveVillagerClick()
		{
			// Refresh, unlike this method, requires a bound slot, since it reads
			// VillagerSlot.Villager directly.
			if (VillagerSlot.Villager == null)
			{
				return;
			}

			VillagerSlot.ChangeVillager(null);
		}

		public virtual void Refresh()
		{
			if (removeVillagerImage != null)
			{
				// Hiding the remove image and turning off its raycast target keeps it from being
				// seen or clicked while the slot is empty.
				removeVillagerImage.enabled = (VillagerSlot.Villager != null);
				removeVillagerImage.raycastTarget = VillagerSlot.Villager != null;
			}

			ChangeVillagerSlot(VillagerSlot.Villager);
			portraitPanel.Refresh();
		}

		public virtual void Show()
		{
			ChangeVillagerSlot(VillagerSlot?.Villager);
		}

		protected virtual void Awake()
		{
			RemoveVillagerButton = removeVillagerImage?.GetComponent<Button>();
		}

		/// <summary>
		/// Refreshes first, so listeners of OnVillagerChanged see the updated display; the villager
		/// is null when the slot was emptied.
		/// </summary>
		protected void RefreshOnVillagerChanged(Villager villager)
		{
			Refresh();
			OnVillagerChanged(villager);
		}

		protected virtual void ChangeVillagerSlot(Villager newVillager)
		{
			portraitPanel.ChangeVillager(newVillager);
		}
	}
}
