/*
 * Contract for tooltip clients tied to a BetterButton, exposing the button and whether it is
 * interactable.
 */
using Framework.UI;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.Constants
{
    public interface ISelectableDependantTooltipUtils
    {
        BetterButton Selectable { get; }

        bool IsSelectableInteractable();
    }
}
