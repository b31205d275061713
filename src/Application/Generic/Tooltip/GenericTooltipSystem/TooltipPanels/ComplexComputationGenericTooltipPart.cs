/*
 * Tooltip part that lists groups of computation lines, using one ComputationLinesDisplay per group
 * from a client implementing ITooltipComplexComputationClient. On refresh it fetches the groups
 * and hides itself when there are none. Otherwise the shared pooled line helper reuses or creates
 * one display per group. Each display is filled with its group's lines. Groups flagged to show
 * traits pass their traits and the display's transform to the Traits part, but only when that part
 * is in use for this client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipPanels
{
    /// <summary>
    /// Allows to display complex computation with dependency script
    /// </summary>
    public class ComplexComputationGenericTooltipPart : TPGenericTooltipPart
    {
        /// <summary>
        /// Displays made on earlier refreshes. It is passed by ref so the pooling helper can reuse
        /// and update it.
        /// </summary>
        [SerializeField]
        private List<ComputationLinesDisplay> currentExistingComputationLinesDisplays = new List<ComputationLinesDisplay>();

        [SerializeField]
        private ComputationLinesDisplay computationLinesDisplayPrefab;

        [SerializeField]
        private Transform detailLineBox;

        protected override void Refresh()
        {
            // Clients without this interface leave the part unchanged.
            if (currentClient is ITooltipComplexComputationClient tooltipComputationClient)
            {
                ImportanceStrings[] computationTooltipStrings = tooltipComputationClient.GetComplexComputationDetailsTooltipTexts();
                if (computationTooltipStrings == null || computationTooltipStrings.Length == 0)
                {
                    Hide();
                    return;
                }

                // i is an index into computationTooltipStrings, so each display gets the group at
                // its own position.
                Action<int, ComputationLinesDisplay> newAssignation = (i, computationLinesDisplay) =>
                {
                        computationLinesDisplay.Refresh(computationTooltipStrings[i].ToArray());

                        if (computationTooltipStrings[i].ShouldDisplayTrait)
                        {
                            // Trait targets are sent only when the client also supplies traits and
                            // the tooltip's current types include Traits.
                            if (currentClient is ITooltipTraitsClient tooltipTraitsClient && currentTooltipTypes.Contains("Traits"))
                            {
                                TPGenericTooltipPart possibleTooltip = currentGenericTooltip.GetTooltipPart("Traits");
                                if (possibleTooltip == null)
                                {
                                    // This returns from the lambda only, so the remaining groups
                                    // are still filled.
                                    return;
                                }

                                TraitGenericTooltipPart traitGenericPart = possibleTooltip as TraitGenericTooltipPart;
                                if (traitGenericPart != null)
                                {
                                    traitGenericPart.TransmitTraitBoxTarget(computationTooltipStrings[i].Traits, computationLinesDisplay.transform);
                                }
                            }
                        }
                };


                PooledLineInstantiation(computationLinesDisplayPrefab, detailLineBox, computationTooltipStrings.Length, newAssignation, null, ref currentExistingComputationLinesDisplays);
            }
        }
    }
}
