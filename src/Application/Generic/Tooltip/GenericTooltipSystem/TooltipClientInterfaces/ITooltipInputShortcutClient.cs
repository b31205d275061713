/*
 * Tooltip client that supplies the name of the input shortcut to display in its tooltip.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipInputShortcutClient : ITooltipClient
    {
        #region Methods

        public string GetShortCutInputName();
        #endregion
    }
}
