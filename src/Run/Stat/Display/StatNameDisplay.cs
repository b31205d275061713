/*
 * Shows the linked stat's localized name, optionally followed by a colon, and clears the text when
 * no stat is linked; value changes just rerun the text refresh.
 */
namespace Kingdom.Run.Stat.Display
{
    using UnityEngine;
    using TPLib.Localization;
    using TMPro;

    public class StatNameDisplay : StatDisplay
    {
        [SerializeField]
        private TextMeshProUGUI statName;
        [SerializeField]
        private bool addColon = false;

        protected override void RefreshText()
        {
            if( LinkedStat == null)
            {
                statName.text = string.Empty;
                return;
            }
            this.statName.text = Localizer.Get( this.LinkedStat.NameLocaKey ) + (this.addColon ? ":" : string.Empty);
        }

        protected override void RefreshValue( float newValue )
        {
            this.RefreshText();
        }
    }
}
