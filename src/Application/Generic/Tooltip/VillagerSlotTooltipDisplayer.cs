/*
 * Base for tooltip displayers tied to a villager slot. The slot is set through
 * ChangeLinkedVillagerSlot, which ignores a call with the slot already linked. A tooltip is
 * allowed only when a slot is linked and holds a villager.
 */
using UnityEngine;
using TPLib.UI;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager;

namespace Kingdom.Application.Generic.Tooltip
{
    /// <summary>
    /// Slot tooltip displayer that gets its content thanks to a villager SO.
    /// </summary>
    public abstract class VillagerSlotTooltipDisplayer : TooltipBaseDisplayer 
    {
        public VillagerSlot LinkedVillagerSlot { get; private set; }

        public void ChangeLinkedVillagerSlot(VillagerSlot newVillagerSlot)
        {
            if (newVillagerSlot == LinkedVillagerSlot)
            {
                return;
            }
            LinkedVillagerSlot = newVillagerSlot;
        }


        protected override bool CanDisplayTooltip()
        {
            return LinkedVillagerSlot != null && LinkedVillagerSlot.Villager != null;
        }
    }
}
