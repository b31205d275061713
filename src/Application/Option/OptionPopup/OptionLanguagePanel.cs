/*
 * Language selector built on SelectIndexPanel. On Awake it reads the language keys from the
 * localisation settings and makes one tooltip per key, so the key array, the tooltip list and the
 * item indices line up. The starting index is the current language's position among the keys, and
 * picking an index writes that key to Localizer.language.
 */
using TPLib;
using UnityEngine;
using TPLib.UI.Tooltips;
using TPLib.Localization;
using Kingdom.Application.Input;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Generic.SelectIndexPanel;
using System;
using System.Collections.Generic;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionLanguagePanel : SelectIndexPanel
    {
        [SerializeField] LocalisationSettings localisationSettings;

        private List<LanguageTooltip> languageTooltips;
        private string[] languageKeys;
        
        #region IRefreshable

        protected override void Awake()
        {
            base.Awake();

            languageKeys = localisationSettings.GetLanguageKeys();

            languageTooltips = new List<LanguageTooltip>();

            for (int i = 0; i < languageKeys.Length; i++)
            {
                languageTooltips.Add(new LanguageTooltip(languageKeys[i]));
            }
        }

        protected override void RefreshText()
        {
            // Shows the current language's display name only when the settings return one;
            // otherwise the previous text stays.
            if (localisationSettings.GetLanguageName(Localizer.language) != null)
            {
                SelectedItemText.text = localisationSettings.GetLanguageName(Localizer.language);
            }
        
            base.RefreshText();
        }

        #endregion

        #region ArrowButtonClick

        protected override void CheckChoiceIndexChanged(int newIndex)
        {
            base.CheckChoiceIndexChanged(newIndex);
            
            // The index matches the languageKeys order because the panel's item count is
            // languageKeys.Length.
            Localizer.language = languageKeys[newIndex];
        }
        
        #endregion

        #region SelectIndexPanel

        protected override TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient GetItemTooltipClient(int itemIndex)
        {
            return languageTooltips[itemIndex];
        }

        protected override int InitAvailableItemsNb()
        {
            return languageKeys.Length;
        }

        protected override int InitStartingItemIndex()
        {
            // Array.IndexOf returns -1 when the current language is not among the keys.
            return Array.IndexOf(languageKeys, Localizer.language);;
        }

        #endregion
    }
}
