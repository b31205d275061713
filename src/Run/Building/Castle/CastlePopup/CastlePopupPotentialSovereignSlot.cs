/*
 * Holds the candidate villager who can be crowned sovereign. A drop is accepted only when the
 * linked owner slot is unlocked and empty, and the villager is an adult whom the owner slot and
 * the castle both accept. The crown button is visible only while this slot holds a villager. A
 * crown click takes effect only when the throne is empty and a candidate is present. The
 * missing-villager warning always follows the same villager slot as this display.
 */
using Kingdom.Run.Misc;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using TPLib;
using UnityEngine;
using Kingdom.Run.Resource.Display;
using TPLib.Localization;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.UI.Tooltips.TooltipClassInterface;
using TPLib.UI.Tooltips;
using TPLib.UI;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Villager.Trait;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
    public class CastlePopupPotentialSovereignSlot : VillagerSlotDisplay
    {
        [SerializeField]
        CastlePopupOwnerSlot linkedOwnerSlot;
        [SerializeField]
        CastlePopupCrownButton crownButton;
        [SerializeField]
        CastlePopupSlotWarningDisplay missingVillagerWarningDisplay;

        public CastlePotentialSovereignSlot PotentialSovereignSlot => VillagerSlot as CastlePotentialSovereignSlot;

        /// <summary>
        /// Every condition must hold, evaluated left to right; the null check on the villager comes
        /// before its identity is read.
        /// </summary>
        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            return !linkedOwnerSlot.UnlockableVillagerSlot.IsLocked
                && droppedVillager != null
                && droppedVillager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult
                && linkedOwnerSlot.UnlockableSlot != null
                && linkedOwnerSlot.UnlockableSlot.Villager == null
                && linkedOwnerSlot.VillagerSlot.CanPopulate(droppedVillager)
                && linkedOwnerSlot.CastleSlot.Castle.CanMoveIn(droppedVillager);
        }

        /// <summary>
        /// Keeps the warning display bound to the same slot as this one.
        /// </summary>
        public override void ChangeVillagerSlot(VillagerSlot newSlot)
        {
            base.ChangeVillagerSlot(newSlot);
            missingVillagerWarningDisplay.ChangeVillagerSlot(newSlot);
        }

        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            if (!CanDrop(droppedVillager))
                return false;

            PotentialSovereignSlot.ChangeVillager(droppedVillager);
            Refresh();

            return true;
        }

        protected void CheckCrownButtonDisplay(Villager.Villager newVillager)
        {
            crownButton.gameObject.SetActive(newVillager != null);
        }

        protected void OnDestroy()
        {
            OnVillagerChanged -= CheckCrownButtonDisplay;
        }

        /// <summary>
        /// The crown button starts hidden, then tracks villager changes. It is bound to the
        /// castle's potential-sovereign slot.
        /// </summary>
        protected void Start()
        {
            CheckCrownButtonDisplay(null);
            OnVillagerChanged += CheckCrownButtonDisplay;

            Castle castle = TPSingleton<TownManager>.Instance.BuildingOwner.Castle;
            this.crownButton.ChangePotentialSovereignSlot(castle.PotentialSovereignSlot);
        }

        /// <summary>
        /// Does nothing if a sovereign already reigns or no candidate is seated.
        /// </summary>
        public void OnCrownSovereignClick()
        {
            if (linkedOwnerSlot.VillagerSlot.Villager != null
                || VillagerSlot.Villager == null)
                return;

            PotentialSovereignSlot.CrownPotentialSovereign();
        }
    }
}
