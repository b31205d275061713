/*
 * Constant tooltip client that supplies one localized word and the display name of a configured
 * input action, produced by InputMapManager. Both values are computed on each call rather than
 * stored.
 */
using System;
using Kingdom.Application.Input;
using TPLib.Localization;
using TPLib.UI.Tooltips.ConstantTooltipClients;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.Constants {
  [Serializable]
  public class ConstantSingleWordShortcutTooltipClient : ConstantTooltipClient, ITooltipSingleWordClient,
      ITooltipInputShortcutClient {
    [SerializeField] private string             wordLocalizationKey;
    [SerializeField] private InputActionReference inputActionReference;

    public string GetWord() { return Localizer.Get(this.wordLocalizationKey); }

    public string GetShortCutInputName() {
      return InputMapManager.GetLocalizedDisplayString(this.inputActionReference);
    }
  }
}
