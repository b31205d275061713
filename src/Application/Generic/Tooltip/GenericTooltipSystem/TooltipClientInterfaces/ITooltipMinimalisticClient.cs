/*
 * Tooltip client that supplies its whole content as an array of IconString lines.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipMinimalisticClient : ITooltipClient
    {
        public IconString[] GetTooltipLines();
    }
}
