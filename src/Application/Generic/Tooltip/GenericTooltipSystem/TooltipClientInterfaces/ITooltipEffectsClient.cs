/*
 * Tooltip client that supplies an array of EffectsTooltipData entries describing the effects to
 * show in its tooltip.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Resource;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipEffectsClient : ITooltipClient
    {
        public EffectsTooltipData[] GetEffectsTooltipTexts();
    }
}
