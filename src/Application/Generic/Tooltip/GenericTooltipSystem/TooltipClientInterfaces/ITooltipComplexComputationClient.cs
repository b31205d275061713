/*
 * Supplies detailed computation text as an array of ImportanceStrings; unlike its siblings, it
 * does not extend ITooltipClient.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipComplexComputationClient 
    {
        public ImportanceStrings[] GetComplexComputationDetailsTooltipTexts();
    }
}
