/*
 * Display mode dropdown whose options are rebuilt from localisation keys on each text refresh, so
 * the labels follow the language. The selected index goes straight to OptionSettings.
 */
using System.Collections.Generic;
using TPLib.Localization;
using Kingdom.Application.Localisation;
using TMPro;
using UnityEngine;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionPopupDisplayMode : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] TMP_Dropdown dropdown;
        [SerializeField] string fullScreenLocaKey;
        [SerializeField] string windowedLocaKey;
        [SerializeField] string borderlessWindowLocaKey;
        public void Refresh()
        {
            RefreshText();
        }

        public void OnDropdownValueChanged(int newValue)
        {
            OptionSettings.ChangeDisplayMode(newValue);
        }
        protected override void RefreshText()
        {
            // Clearing first keeps options from piling up on repeated refreshes.
            dropdown.ClearOptions();

            // This order fixes the indices exchanged with OptionSettings: 0 borderless window, 1
            // windowed, 2 full screen.
            List<string> options = new List<string>()
            {
                Localizer.Get(borderlessWindowLocaKey),
                Localizer.Get(windowedLocaKey),
                Localizer.Get(fullScreenLocaKey)
            };

            dropdown.AddOptions(options);
            dropdown.value = OptionSettings.GetCurrentDisplayModeIndex();
            dropdown.SetValueWithoutNotify(OptionSettings.GetCurrentDisplayModeIndex());
        }
    }
}
