/*
 * Draws computation lines as pooled text labels under one box. Refresh matches the label count to
 * the array. For each line it sets the text, indents the label by the line's importance and lowers
 * the maximum font size for indented lines.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TMPro;
using TPLib.UI.Tooltips;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipPanels
{
    public class ComputationLinesDisplay : MonoBehaviour
    {
        public void Refresh(ImportanceString[] computationLines)
        {
            System.Action<int, TextMeshProUGUI> newAssignation = (i, textMeshPro) =>
            {
                textMeshPro.text = computationLines[i].Content;
                {
                    // The left margin is 42 units per importance level, so importance 2 gives 84;
                    // the other three margins are kept.
                    textMeshPro.margin = new Vector4(computationLines[i].Importance * 42, textMeshPro.margin.y, textMeshPro.margin.z, textMeshPro.margin.w);
                }
                // Lines with importance above zero are capped at size 28, and top-level lines at
                // 32.
                textMeshPro.fontSizeMax = computationLines[i].Importance > 0 ? 28 : 32;
            };

            TPGenericTooltipPart.PooledLineInstantiation(valueDetailLabelPrefab, detailLineBox, computationLines.Length, newAssignation, null, ref currentExistingLines);


        }

        [SerializeField]
        private List<TextMeshProUGUI> currentExistingLines = new List<TextMeshProUGUI>();

        [SerializeField]
        private TextMeshProUGUI valueDetailLabelPrefab;

        [SerializeField]
        private Transform detailLineBox;

    }
}
