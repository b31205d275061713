/*
 * Shows the villager in the dating space's single slot, with age, optional health, charisma and
 * class, and accepts drops of villagers who are not already dating. Refresh toggles the info
 * block, the empty-slot ornament and the remove button according to whether a villager is present.
 */
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Class.Display;
using Kingdom.Run.Villager.Identity.Display;
using Kingdom.Run.Villager.Slot;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupSingleSlot : VillagerSlotDisplay
    {
        [SerializeField] private GameObject villagerInfosGameObject = default;
        [SerializeField] private AgeDisplay ageDisplay = default;
        [SerializeField] private StatDisplay healthInfoDisplay = default;
        [SerializeField] private StatDisplay charismaDisplay = default;
        [SerializeField] private ClassDisplay classDisplay = default;
        [SerializeField] private Image emptySlotOrnament = default;

        public DatingSlot DatingSlot => VillagerSlot as DatingSlot;

        /// <summary>
        /// Beyond the base checks, a villager qualifies if it has no DatingSlot or if its slot's
        /// IsDating() returns null.
        /// </summary>
        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            return base.CanDrop(droppedVillager) && (droppedVillager.DatingSlot == null || droppedVillager.DatingSlot.IsDating() == null);
        }

        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            if (!CanDrop(droppedVillager)) return false;

            // Goes through the DatingSlot cast of VillagerSlot, which is null when the assigned
            // slot is of another type.
            DatingSlot.ChangeVillager(droppedVillager);
            return true;
        }

        public override void OnRemoveVillagerClick()
        {
            // An empty slot ignores the remove click instead of running the base removal.
            if (VillagerSlot.Villager == null) return;

            base.OnRemoveVillagerClick();
        }

        public override void Refresh()
        {
            base.Refresh();

            bool hasVillager = VillagerSlot?.Villager != null;
            villagerInfosGameObject.SetActive(hasVillager);

            // The ornament is optional; when present, it shows only while the slot is empty, the
            // inverse of the info block.
            if (emptySlotOrnament != null) emptySlotOrnament.enabled = !hasVillager;

            if (hasVillager)
            {
                ageDisplay.ChangeVillagerIdentity(VillagerSlot.Villager.Identity);
                ageDisplay.Refresh();

                // The health display is optional and null-checked, unlike age, charisma and class,
                // which must be assigned whenever a villager is shown.
                if (healthInfoDisplay != null)
                {
                    healthInfoDisplay.ChangeLinkedStat(VillagerSlot.Villager.StatsOwner);
                    healthInfoDisplay.Refresh();
                }

                charismaDisplay.ChangeLinkedStat(VillagerSlot.Villager.StatsOwner);
                charismaDisplay.Refresh();

                classDisplay.ChangeClass(VillagerSlot.Villager.ClassesOwner.CurrentClass);
                classDisplay.Refresh();
            }

            if (RemoveVillagerImage != null)
            {
                RemoveVillagerImage.enabled = hasVillager;
                RemoveVillagerImage.raycastTarget = hasVillager;
            }
        }
    }
}
