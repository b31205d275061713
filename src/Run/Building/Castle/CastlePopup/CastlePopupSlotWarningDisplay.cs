/*
 * Abstract warning marker for a villager slot. It subscribes to the slot's OnVillagerChanged event
 * and toggles the warning object whenever the villager changes or the slot is swapped. By default
 * the warning and its tooltip show only while a slot is set and holds no villager. Subclasses
 * supply the tooltip texts and may override that condition.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Villager.Slot;
using System;
using TPLib;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public abstract class CastlePopupSlotWarningDisplay : MonoBehaviour, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient
	{
		public VillagerSlot VillagerSlot { get; protected set; }

		public virtual bool MustDisplayWarning
		{
			get
			{
				return this.VillagerSlot != null && this.VillagerSlot.Villager == null;
			}
		}

		public abstract StringCanDisplayTrait GetDescriptionTooltipText();

		public abstract string GetTitleTooltipText();

		public virtual void ChangeVillagerSlot(VillagerSlot newVillagerSlot)
		{
			// Re-assigning the same slot is ignored, so the handler is never subscribed twice to
			// one slot. The old slot is unsubscribed first, so it no longer drives this warning.
			if (newVillagerSlot != this.VillagerSlot)
			{
				if (this.VillagerSlot != null)
				{
					this.VillagerSlot.OnVillagerChanged -= this.CheckVillagerChanged;
				}
				if (newVillagerSlot != null)
				{
					newVillagerSlot.OnVillagerChanged += this.CheckVillagerChanged;
				}
				this.VillagerSlot = newVillagerSlot;
				this.ChangeWarningDisplay();
			}
		}

		protected void ChangeWarningDisplay()
		{
			// Called on every slot swap and villager change, so the warning object always reflects
			// MustDisplayWarning.
			this.warning.SetActive(this.MustDisplayWarning);
		}

		protected virtual void OnDestroy()
		{
			if (this.VillagerSlot != null)
			{
				// Unsubscribing stops the slot's event from calling into a destroyed component.
				this.VillagerSlot.OnVillagerChanged -= this.CheckVillagerChanged;
			}
		}

		private void CheckVillagerChanged(Run.Villager.Villager newVillager)
		{
			this.ChangeWarningDisplay();
		}

		private void Start()
		{
			this.warningTooltipDisplayer.SetTooltipClient(this, true);
		}

		public bool CanDisplayTooltip()
		{
			return this.MustDisplayWarning;
		}

		public event Action OnRefreshTooltip = delegate()
		{
			
		};

		[SerializeField]
		private GameObject warning;

		[SerializeField]
		private TPGenericTooltipDisplayer warningTooltipDisplayer;
	}
}
