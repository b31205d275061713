/*
 * Tooltip client that supplies a language name for a language label tooltip.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipLanguageLabelTextClient: ITooltipClient
    {
        public string GetLanguageName();

    }
}
