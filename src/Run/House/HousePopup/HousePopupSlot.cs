/*
 * Base display for one villager slot in the house popup. ChangeVillagerSlot follows the slot's
 * villager and that villager's class. RefreshUnlockGroupDisplay re-points the citizen, age, stat,
 * sex and class displays to the current villager, or to null, and refreshes each one. Plain slots
 * reject every drop, and removing a villager clears the liveable's whole family.
 */
using Framework;
using Kingdom.Application.Generic.Tooltip;
using Kingdom.Run.Villager.Citizen.Display;
using Kingdom.Run.Villager.Class.Display;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Identity.Display;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run;
using UnityEngine;
using Kingdom.Run.Town;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupSlot : UnlockableSlotDisplay
    {
        /// <summary>
        /// Null when no slot is linked or when the linked slot is not an ILiveableSlot.
        /// </summary>
        public ILiveableSlot LiveableSlot => this.VillagerSlot as ILiveableSlot;

        public CanvasGroup UnlockInfosCanvasGroup => this.unlockInfosCanvasGroup;
        public CitizenDisplay CitizenDisplay => this.citizenDisplay;
        public AgeDisplay AgeDisplay => this.ageDisplay;
        public StatRatioSpriteDisplay StatRatioSpriteDisplay => this.statRatioSpriteDisplay;
        public SexDisplay SexDisplay => this.sexDisplay;
        public ClassDisplay ClassDisplay => this.classDisplay;

        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            return false;
        }
        public override void ChangeVillagerSlot(VillagerSlot newSlot)
        {
            if(newSlot == this.VillagerSlot)
            {
                return;
            }

            if(this.VillagerSlot != null)
            {
                // Passing null first detaches the class handler from the old villager, before the
                // old slot's handler is removed.
                this.ChangeVillagerEvent(null);
                this.VillagerSlot.OnVillagerChanged -= this.ChangeVillagerEvent;
            }

            if(newSlot != null)
            {
                newSlot.OnVillagerChanged += this.ChangeVillagerEvent;
                // Called directly so the villager already in the new slot gets its class handler
                // without waiting for a change event.
                this.ChangeVillagerEvent(newSlot.Villager);
            }

            base.ChangeVillagerSlot(newSlot);

            // The tooltip is optional and is linked to VillagerSlot as it stands after the base
            // call.
            if(this.tooltipDisplayer != null)
            {
                this.tooltipDisplayer.ChangeLinkedVillagerSlot(this.VillagerSlot);
            }
        }
        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            TownManager.Instance.VillagerOwner.Log("Impossible to drop a villager in a regular HousePopupSlot.");

            // In this class CanDrop returns false, so the drop fails after the log.
            return this.CanDrop(droppedVillager);
        }
        public override void OnRemoveVillagerClick()
        {
            if(this.VillagerSlot.Villager == null)
            {
                return;
            }

            // An empty slot is ignored. Otherwise the liveable's whole family is removed, not only
            // this slot's villager.
            this.LiveableSlot.Liveable.ChangeFamily(null);
        }

        protected override void RefreshUnlockGroupDisplay()
        {
            base.RefreshUnlockGroupDisplay();

            // The info group is shown only while the slot holds a villager, and each display below
            // is given null when the slot is empty.
            this.unlockInfosCanvasGroup.Display(this.LiveableSlot.Villager != null);

            this.citizenDisplay.ChangeCitizen(this.LiveableSlot.Villager?.Citizen);
            this.citizenDisplay.Refresh();

            this.ageDisplay.ChangeVillagerIdentity(this.LiveableSlot.Villager != null ? this.LiveableSlot.Villager.Identity : null);
            this.ageDisplay.Refresh();

            this.statRatioSpriteDisplay.ChangeLinkedStat(this.LiveableSlot.Villager?.StatsOwner);
            this.statRatioSpriteDisplay.Refresh();

            this.sexDisplay.ChangeVillagerIdentity(this.LiveableSlot.Villager != null ? this.LiveableSlot.Villager.Identity : null);
            this.sexDisplay.Refresh();

            this.RefreshClass();
        }
        private void ChangeVillagerEvent(Villager.Villager villager)
        {
            if(this.previousVillager != null)
            {
                this.previousVillager.ClassesOwner.OnCurrentClassChanged -= this.RefreshClass;
            }

            if(villager != null)
            {
                villager.ClassesOwner.OnCurrentClassChanged += this.RefreshClass;
            }

            // previousVillager holds the class handler, so it can be detached when the villager
            // changes or the slot is unlinked.
            this.previousVillager = villager;
        }
        protected virtual void RefreshClass()
        {
            this.classDisplay.ChangeClass(this.LiveableSlot.Villager != null ? this.LiveableSlot.Villager.ClassesOwner.CurrentClass : null);
            this.classDisplay.Refresh();
        }

        [SerializeField]
        private CanvasGroup unlockInfosCanvasGroup;
        [SerializeField]
        private CitizenDisplay citizenDisplay;
        [SerializeField]
        private AgeDisplay ageDisplay;
        [SerializeField]
        private StatRatioSpriteDisplay statRatioSpriteDisplay;
        [SerializeField]
        private SexDisplay sexDisplay;
        [SerializeField]
        private ClassDisplay classDisplay;
        [SerializeField]
        private VillagerSlotTooltipDisplayer tooltipDisplayer;

        private Villager.Villager previousVillager;
    }
}
