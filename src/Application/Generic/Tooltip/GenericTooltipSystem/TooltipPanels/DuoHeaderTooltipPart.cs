/*
 * Header tooltip part that shows a title and a values string from a client implementing
 * ITooltipDuoHeaderClient. Both texts are written first, and the part hides only when both are
 * empty, so a header with just one of them still shows. Other clients leave the part as it was.
 */
using System;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TMPro;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipPanels
{
    /// <summary>
    /// Header showing two values
    /// </summary>
    public class DuoHeaderTooltipPart : TPGenericTooltipPart
    {
        [SerializeField]
        private TextMeshProUGUI headerTitle;
        [SerializeField]
        private TextMeshProUGUI headerValues;
        
        protected override void Refresh()
        {
            ITooltipDuoHeaderClient headerClient = currentClient as ITooltipDuoHeaderClient;
            if (headerClient != null)
            {
                headerTitle.text = headerClient.GetHeaderTitle();
                headerValues.text = headerClient.GetHeaderValues();

                if (String.IsNullOrEmpty(headerTitle.text) && String.IsNullOrEmpty(headerValues.text))
                {
                    Hide();
                }
            }
        }
    }
}
