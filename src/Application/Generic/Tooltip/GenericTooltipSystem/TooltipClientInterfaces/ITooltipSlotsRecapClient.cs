/*
 * Tooltip client that supplies a title and the villager slots summarised beneath it.
 */
using Kingdom.Run.Villager.Slot;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipSlotsRecapClient : ITooltipClient
    {
        public string GetSlotsRecapTitle();

        public VillagerSlot[] GetRecapSlots();
    }
}
