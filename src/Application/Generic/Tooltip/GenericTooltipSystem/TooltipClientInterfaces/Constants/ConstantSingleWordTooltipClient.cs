/*
 * Constant tooltip client whose single word is localized from the stored key each time GetWord is
 * called.
 */
using System;
using TPLib.Localization;
using TPLib.UI.Tooltips.ConstantTooltipClients;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.Constants {
  [Serializable]
  public class ConstantSingleWordTooltipClient : ConstantTooltipClient, ITooltipSingleWordClient {
    [SerializeField] private string localizationkey;

    public string GetWord() { return Localizer.Get(this.localizationkey); }
  }
}
