/*
 * Tooltip client with a fixed description key, built on the title client.
 * GetDescriptionTooltipText localizes the key on each call and converts the result implicitly to a
 * StringCanDisplayTrait.
 */
using System;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.ConstantTooltipClients;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem
{
    /// <summary>
    /// Constant client of the description tooltip
    /// </summary>
    [Serializable]
    public class ConstantTitleDescTooltipClient : ConstantTitleTooltipClient, ITooltipDescriptionClient
    {
        [SerializeField]
        private String descriptionLocalizationKey;

        public StringCanDisplayTrait GetDescriptionTooltipText() { return Localizer.Get(descriptionLocalizationKey); }
    }
}
