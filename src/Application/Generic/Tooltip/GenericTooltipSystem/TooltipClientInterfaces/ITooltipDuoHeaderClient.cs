/*
 * Tooltip client whose header is built from two strings: a title and its matching values.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipDuoHeaderClient : ITooltipClient
    {
        public string GetHeaderTitle();

        public string GetHeaderValues();
    }
}
