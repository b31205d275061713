/*
 * Base display for a castle popup villager slot that shows the slot's villager but refuses every
 * drop. Refresh runs the base refresh, then pushes the villager's identity and current class into
 * each assigned age, sex and class sub-display. It passes null instead when the slot is empty. The
 * tooltip displayer is relinked whenever the slot changes.
 */
using Framework;
using Kingdom.Application.Generic.Tooltip;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class.Display;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Identity.Display;
using Kingdom.Run.Villager.Slot;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupSlot : UnlockableSlotDisplay
	{
		public UnlockableVillagerSlot UnlockableSlot
		{
			get
			{
				return this.VillagerSlot as UnlockableVillagerSlot;
			}
		}

		public override bool CanDrop(Run.Villager.Villager droppedVillager)
		{
			// Regular castle slots never accept a dragged villager, so DropVillager below always
			// reports a rejected drop.
			return false;
		}

		public override void ChangeVillagerSlot(VillagerSlot newSlot)
		{
			base.ChangeVillagerSlot(newSlot);
			// The tooltip is relinked only on slot change, not on each Refresh, because it follows
			// the slot rather than its current villager.
			if (this.tooltipDisplayer != null)
			{
				this.tooltipDisplayer.ChangeLinkedVillagerSlot(this.VillagerSlot);
			}
		}

		public void Display(bool show)
		{
			// Nothing is shown or hidden when no canvas group is assigned.
			this.slotCanvasGroup?.Display(show);
		}

		public override bool DropVillager(Run.Villager.Villager droppedVillager)
		{
			TPSingleton<TownManager>.Instance.VillagerOwner.Log("Impossible to drop a villager in a regular CastlePopupSlot.", CLogLevel.Verbose, false, false);
			// Logs the refusal and returns CanDrop, which is false here, so callers see the drop
			// as rejected.
			return this.CanDrop(droppedVillager);
		}

		public override void Refresh()
		{
			base.Refresh();
			if (this.ageDisplay != null)
			{
				// An empty slot passes a null identity; the sex and class displays below follow
				// the same rule.
				this.ageDisplay.ChangeVillagerIdentity((this.UnlockableSlot.Villager != null) ? this.UnlockableSlot.Villager.Identity : null);
				this.ageDisplay.Refresh();
			}
			if (this.sexDisplay)
			{
				this.sexDisplay.ChangeVillagerIdentity((this.UnlockableSlot.Villager != null) ? this.UnlockableSlot.Villager.Identity : null);
				this.sexDisplay.Refresh();
			}
			this.RefreshClass();
		}

		private void RefreshClass()
		{
			if (this.classDisplay != null)
			{
				this.classDisplay.ChangeClass((this.UnlockableSlot.Villager != null) ? this.UnlockableSlot.Villager.ClassesOwner.CurrentClass : null);
				this.classDisplay.Refresh();
			}
		}

		[SerializeField]
		private AgeDisplay ageDisplay;

		[SerializeField]
		private SexDisplay sexDisplay;

		[SerializeField]
		private ClassDetailedDisplay classDisplay;

		[SerializeField]
		private CanvasGroup slotCanvasGroup;

		[SerializeField]
		private VillagerSlotTooltipDisplayer tooltipDisplayer;
	}
}
