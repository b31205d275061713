/*
 * Tooltip part that shows one flat list of computation lines from a client implementing
 * ITooltipComputationClient. It hides itself when the client returns null or an empty array.
 * Otherwise it hands the whole array to a single ComputationLinesDisplay. Other clients leave it
 * untouched.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipPanels
{
    /// <summary>
    /// Tooltip part that tells details complex computation to player
    /// </summary>
    public class ComputationGenericTooltipPart : TPGenericTooltipPart
    {
        [SerializeField]
        private ComputationLinesDisplay computationLinesDisplay;

        protected override void Refresh()
        {
            if (currentClient is ITooltipComputationClient tooltipComputationClient)
            {
                ImportanceString[] computationTooltipStrings = tooltipComputationClient.GetComputationDetailsTooltipTexts();
                if (computationTooltipStrings == null || computationTooltipStrings.Length == 0)
                {
                    Hide();
                    return;
                }
                computationLinesDisplay.Refresh(computationTooltipStrings);
            }
        }
    }
}
