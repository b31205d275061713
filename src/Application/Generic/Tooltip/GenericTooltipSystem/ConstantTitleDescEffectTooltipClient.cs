/*
 * Tooltip client with a fixed title, description and effect lines, all taken from localization
 * keys set in the inspector. GetEffectsTooltipTexts localizes each effect key in order and wraps
 * the result in one EffectsTooltipData. The array therefore has one entry per key, in key order,
 * and is empty when there are no keys.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem
{
    /// <summary>
    /// Constant tooltip client giving title, description and effect tooltips 
    /// </summary>
    [Serializable]
    public class ConstantTitleDescEffectTooltipClient : ConstantTitleDescTooltipClient, ITooltipEffectsClient
    {
        [SerializeField]
        private String[] effectLocalizationKeys;

        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            List<EffectsTooltipData> effects = new List<EffectsTooltipData>();

            for (int i = 0; i < effectLocalizationKeys.Length; i++)
            {
                    effects.Add(new EffectsTooltipData(Localizer.Get(effectLocalizationKeys[i])));
            }

            return effects.ToArray();
        }
    }
}
