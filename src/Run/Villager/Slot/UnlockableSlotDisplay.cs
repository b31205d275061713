/*
 * Shows a villager slot that can be locked behind resource costs. It toggles a lock and an unlock
 * canvas group from the slot's IsLocked flag, passes the slot's unlock costs to a cost group and a
 * cost tooltip, and forwards unlock clicks to the slot. ChangeVillagerSlot moves the lock, payment
 * and villager listeners from the old slot to the new one, so that later slot events drive Refresh
 * and the resource-changed event.
 */
using System;
using Framework;
using Framework.Save;
using Kingdom;
using Kingdom.Application.Generic;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Profiling;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Slot
{
	public abstract class UnlockableSlotDisplay : VillagerSlotDisplay,IChangeResourceDisplay,IUnlockableDisplay
	{
		public UnlockableVillagerSlot UnlockableVillagerSlot => VillagerSlot as UnlockableVillagerSlot;

		/// <summary>
		/// Both groups stay hidden when the current slot is not an UnlockableVillagerSlot, because
		/// each property then returns false.
		/// </summary>
		protected virtual bool CanDisplayLockGroup
		{
			get
			{
				UnlockableVillagerSlot slot = UnlockableVillagerSlot;
				return slot!=null&&slot.IsLocked;
			}
		}

		protected virtual bool CanDisplayUnlockGroup
		{
			get
			{
				UnlockableVillagerSlot slot = UnlockableVillagerSlot;
				return slot!=null&&!slot.IsLocked;
			}
		}

		[SerializeField]private CanvasGroup unlockCanvasGroup;
		[SerializeField]private CanvasGroup lockCanvasGroup;
		[SerializeField]private Kingdom.Run.Resource.Display.ResourceCostsGroupDisplay resourceCostsGroupDisplay;
		[SerializeField]private Kingdom.Run.Resource.Display.ResourceCostsTooltipDisplayer unlockCostsDisplayer;

		public override bool CanDrop(Kingdom.Run.Villager.Villager droppedVillager)
		{
			// Dropping is refused on a locked slot even when the base rules accept the villager.
			return base.CanDrop(droppedVillager)&&!UnlockableVillagerSlot.IsLocked;
		}

		public override void ChangeVillagerSlot(VillagerSlot newSlot)
		{
			if (newSlot == VillagerSlot) return;

			// Listeners come off the old slot before VillagerSlot is replaced, because
			// UnlockableVillagerSlot reads VillagerSlot and would otherwise already point at the
			// new slot.
			if (UnlockableVillagerSlot != null)
			{
				UnlockableVillagerSlot.OnLockedChanged-=Refresh;
				UnlockableVillagerSlot.OnPayed-=RefreshOnPayed;
				UnlockableVillagerSlot.OnVillagerChanged-=RefreshOnVillagerChanged;
			}

			if (newSlot != null && newSlot is UnlockableVillagerSlot unlockable)
			{
				unlockable.OnLockedChanged += Refresh;
				unlockable.OnPayed += RefreshOnPayed;
				unlockable.OnVillagerChanged += RefreshOnVillagerChanged;
			}

			VillagerSlot = newSlot;
			resourceCostsGroupDisplay?.ChangeCosts(UnlockableVillagerSlot?.UnlockCosts);
			// The tooltip displayer gets a cost set with a null cost. Its discount flag is true
			// only when the slot has unlock costs that can be discounted.
			unlockCostsDisplayer?.ChangeCosts(new Run.Resource.ResourceCosts((Run.Resource.ResourceCost)null,UnlockableVillagerSlot?.UnlockCosts != null && UnlockableVillagerSlot.UnlockCosts.CanBeDiscounted));
		}

		public override void Refresh()
		{
			RefreshUnlockGroupDisplay();
			RefreshLockGroupDisplay();
			resourceCostsGroupDisplay?.Refresh();
			base.Refresh();
		}
		
		public virtual void OnUnlockClick()
		{
			// The success event fires only when the slot actually unlocks; a failed attempt raises
			// nothing.
			if(UnlockableVillagerSlot.TryUnlock())
			{
				OnTryUnlockSucceed?.Invoke(true);
			}
			
		}
		
		public event Action<bool> OnTryUnlockSucceed=delegate { };

		public event Action<Run.Resource.ResourceAmount[]> OnResourceChanged =delegate{ };

		/// <summary>
		/// Bound to the slot's OnPayed, which the slot raises before paying, so listeners receive
		/// the full unlock cost amounts.
		/// </summary>
		protected virtual void RefreshOnPayed()
		{
			Run.Resource.ResourceAmount[] costs = UnlockableVillagerSlot.UnlockCosts.Costs;
			TriggerResourceChangedEvent(costs);
		}
		
		protected virtual void RefreshLockGroupDisplay()
		{
			lockCanvasGroup?.Display(CanDisplayLockGroup);
		}

		protected virtual void RefreshUnlockGroupDisplay()
		{
			unlockCanvasGroup?.Display(CanDisplayUnlockGroup);
		}

		protected void TriggerResourceChangedEvent(Run.Resource.ResourceAmount[] resourceAmounts)
		{
			OnResourceChanged?.Invoke(resourceAmounts);
		}

		protected void TriggerTryUnlockSucceedEvent(bool state)
		{
			OnTryUnlockSucceed?.Invoke(state);
		}
	}
}
