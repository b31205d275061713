/*
 * Tooltip client that supplies its computation detail lines as an array of ImportanceString
 * values.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipComputationClient : ITooltipClient
    {
        public ImportanceString[] GetComputationDetailsTooltipTexts();
    }
}
