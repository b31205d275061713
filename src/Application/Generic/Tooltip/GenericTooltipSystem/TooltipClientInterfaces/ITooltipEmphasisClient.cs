/*
 * Tooltip client that supplies an emphasised text line and the ScaledSprite icon shown with it.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipEmphasisClient : ITooltipClient
    {
        public string GetEmphasisTooltipText();

        public ScaledSprite GetEmphasisTooltipIcon();
    }
}
