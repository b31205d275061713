/*
 * Tooltip client whose whole content is a single word returned by GetWord.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipSingleWordClient : ITooltipClient
    {
        string GetWord();
    }
}
