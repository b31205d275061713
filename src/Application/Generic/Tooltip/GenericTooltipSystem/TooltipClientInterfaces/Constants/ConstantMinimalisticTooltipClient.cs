/*
 * Constant tooltip client that returns one line per configured localization key, in the same
 * order, each with no icon. Texts are localized on every call, and an empty key array yields an
 * empty array.
 */
using System;
using TPLib.Localization;
using TPLib.UI.Tooltips.ConstantTooltipClients;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.Constants {
  [Serializable]
  public class ConstantMinimalisticTooltipClient : ConstantTooltipClient, ITooltipMinimalisticClient {
    [SerializeField] private string[] localizationKeys;

    public IconString[] GetTooltipLines() {
      var localizedTexts = new IconString[this.localizationKeys.Length];

      for (var i = 0; i < this.localizationKeys.Length; i++) {
        var iconString = new IconString(text: Localizer.Get(this.localizationKeys[i]), icon: null);
        localizedTexts[i] = iconString;
      }

      return localizedTexts;
    }
  }
}
