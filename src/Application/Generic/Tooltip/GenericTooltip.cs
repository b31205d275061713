/*
 * Shows a single-text tooltip from one localization key. SetContent only records the key, and
 * RefreshContent resolves it through the localizer into the text field. CanBeDisplayed always
 * returns true, so this side never blocks display.
 */
using TMPro;
using TPLib.Localization;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip
{
    /// <summary>
    /// Tooltip giving details on important traits of properties 
    /// </summary>
    public class GenericTooltip : TooltipBase
    {
        [SerializeField]
        private TextMeshProUGUI genericText;

        private string currentLocaKey;
        
        public void SetContent(string text)
        {
            this.currentLocaKey = text;
        }

        protected override bool CanBeDisplayed()
        {
            return true;
        }

        protected override void RefreshContent()
        {
            genericText.text = Localizer.Get(currentLocaKey);
        }
    }
}
