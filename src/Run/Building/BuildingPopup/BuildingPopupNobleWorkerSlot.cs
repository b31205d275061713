/*
 * Displays one worker slot of a noble building and lets the player drop a villager into it or
 * remove one. Dropping and removing both follow the slot's own rules: a villager can only leave a
 * slot it can freely quit, and the target slot must allow replacement. Refresh sets the portrait's
 * building, the producing indicator and the remove button before the base refresh, then refreshes
 * the ambiance display.
 */
using TPLib;
using UnityEngine;
using UnityEngine.UI;

using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.Slot;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupNobleWorkerSlot : VillagerSlotDisplay
    {
        public NobleWorkerSlot BuildingSlot { get { return VillagerSlot as NobleWorkerSlot; } }
        private VillagerWorkAbilityPortrait VillagerWorkAbilityPortrait 
            => VillagerPortraitPanel as VillagerWorkAbilityPortrait;

        [SerializeField]
        private NobleWorkerSlotVillagerEffectDisplay workerSlotVillagerEffectDisplay;

        [SerializeField]
        private Image slotIsProducingFeedback;

        [SerializeField]
        private BuildingWorkerAmbianceDisplay buildingWorkerAmbianceDisplay;

        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            if (base.CanDrop(droppedVillager))
            {
                // A villager is accepted only if the base checks pass, it has no current building
                // slot or can freely quit it, and this slot allows its occupant to be replaced.
                if ((droppedVillager.BuildingSlot == null || droppedVillager.BuildingSlot.CanFreelyQuit())
                    && BuildingSlot.CanReplace())
                    return true;
                else
                    return false;
            }

            return false;
        }

        public override void ChangeVillagerSlot(VillagerSlot newSlot)
        {
            if (newSlot == VillagerSlot)
                return;

            // The ambiance and effect displays receive the slot as a WorkerSlot, which is null
            // when the new slot is another kind; the ambiance display is optional.
            buildingWorkerAmbianceDisplay?.ChangeWorkerSlot(newSlot as WorkerSlot);

            base.ChangeVillagerSlot(newSlot);

            workerSlotVillagerEffectDisplay.ChangeWorkerSlot(newSlot as WorkerSlot);
        }

        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            // Applies the same checks as CanDrop, so a drop cannot skip them.
            if (CanDrop(droppedVillager)==false)
                return false;

            BuildingSlot.ChangeVillager(droppedVillager);
            Refresh();

            return true;
        }

        public override void Refresh()
        {
            VillagerWorkAbilityPortrait.Building = BuildingSlot?.Building;

            if (slotIsProducingFeedback != null)
            {
                slotIsProducingFeedback.enabled = BuildingSlot != null && BuildingSlot.NobleBuilding.IsProducing;
            }

            if (RemoveVillagerButton != null)
            {
                // Removal is offered only when the slot holds a villager who can freely quit it.
                RemoveVillagerButton.interactable = BuildingSlot?.Villager != null
                                                        && BuildingSlot.CanFreelyQuit();
            }

            base.Refresh();

            buildingWorkerAmbianceDisplay?.Refresh();
        }

        public override void OnRemoveVillagerClick()
        {
            // Repeats the button's condition, so the base removal runs only when that condition
            // holds.
            if (BuildingSlot?.Villager == null 
                || BuildingSlot.CanFreelyQuit()==false)
                return;

            base.OnRemoveVillagerClick();
        }
    }
}
