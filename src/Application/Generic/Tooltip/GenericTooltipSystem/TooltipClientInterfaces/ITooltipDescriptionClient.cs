/*
 * Tooltip client that supplies its description text as a single StringCanDisplayTrait value.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipDescriptionClient : ITooltipClient
    {
        #region Methods

        StringCanDisplayTrait GetDescriptionTooltipText();

        #endregion
    }
}
