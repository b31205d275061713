/*
 * Tooltip client that supplies its total value as a single text string.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipValueClient : ITooltipClient
    {
        string GetTotalValueTooltipText();
    }
}
