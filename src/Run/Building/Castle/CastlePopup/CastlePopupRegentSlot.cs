/*
 * A castle popup slot that accepts a regent only while the villager in the castle's owner slot is
 * not yet an adult. DropVillager first refuses a null villager or an occupied UnlockableSlot, then
 * applies CanDrop's owner-age rule, and only then places the villager through WorkerSlot and
 * refreshes. A missing-villager warning display is kept on the same slot as this display. The
 * tooltip explains the rule using the town's adult age.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Slot;
using System;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
	public class CastlePopupRegentSlot : CastlePopupWorkingPenaltySlot, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient
	{
		/// <summary>
		/// True only for an existing, empty slot while the castle owner slot holds a villager who
		/// is not an adult. An empty owner slot also refuses, so a regent can't be placed without a
		/// ruler.
		/// </summary>
		public override bool CanDrop(Run.Villager.Villager droppedVillager)
		{
			return this.VillagerSlot != null && this.VillagerSlot.Villager == null && TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager != null && !TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult;
		}

		public override void ChangeVillagerSlot(VillagerSlot newSlot)
		{
			base.ChangeVillagerSlot(newSlot);
			// Keeps the warning display watching the same slot, so its icon follows that slot's
			// villager changes.
			this.missingVillagerWarningDisplay.ChangeVillagerSlot(newSlot);
		}

		public override bool DropVillager(Run.Villager.Villager droppedVillager)
		{
			bool result;
			if (droppedVillager == null || this.UnlockableSlot.Villager != null)
			{
				TPSingleton<TownManager>.Instance.VillagerOwner.Log("We can't replace the villager in the regent slot.", CLogLevel.Verbose, false, false);
				result = false;
			}
			else
			{
				if (!this.CanDrop(droppedVillager))
				{
					result = false;
				}
				else
				{
					this.WorkerSlot.ChangeVillager(droppedVillager);
					this.Refresh();
					result = true;
				}
			}
			return result;
		}

		private void Start()
		{
			this.genericTooltipDisplayer.SetTooltipClient(this, true);
		}

		public bool CanDisplayTooltip()
		{
			return this.CanDisplayUnlockGroup;
		}

		public StringCanDisplayTrait GetDescriptionTooltipText()
		{
			return Localizer.Format("CastlePopup_RegentTooltip_Description", new object[] { TPSingleton<TownManager>.Instance.VillagerOwner.AdultAge });
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Get("CastlePopup_RegentTooltip_Title");
		}

		public event Action OnRefreshTooltip = delegate()
		{
			
		};

		[SerializeField]
		private TPGenericTooltipDisplayer genericTooltipDisplayer;

		[SerializeField]
		private CastlePopupSlotWarningDisplay missingVillagerWarningDisplay;
	}
}
