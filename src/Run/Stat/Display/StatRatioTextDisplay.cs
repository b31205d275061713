/*
 * Shows a text label chosen by threshold. The linked stat's current ratio is mapped to an index
 * into a table of localization keys, and the label can be prefixed with the stat's localized name
 * and a colon.
 */
namespace Kingdom.Run.Stat.Display
{
    using UnityEngine;
    using TPLib;
    using TMPro;
    using TPLib.Localization;

    public class StatRatioTextDisplay : StatDisplay
    {
        [SerializeField]
        private TextMeshProUGUI statText;
        [SerializeField]
        private DataFloatToIntTable statThresholds;
        [SerializeField]
        private DataStringTable thresholdsTextKeys;
        [SerializeField]
        private bool addStatName = false;
        [SerializeField]
        private bool addColon = false;
        protected override void RefreshText()
        {
            if( this.LinkedStat == null)
            {
                this.statText.text = string.Empty;
                return;
            }
            float currentRatio = this.LinkedStat.GetCurrentRatio();
            int index = this.statThresholds.GetValue( currentRatio );
            string stringKey = string.Empty;
            // An index past the end of the key table leaves the key empty rather than throwing.
            if ( index < this.thresholdsTextKeys._Strings.Length )
            {
                stringKey = this.thresholdsTextKeys.GetStringAt( index );
            }
            if (this.addStatName)
            {
                // With both flags set this gives "Name: Label"; with only addStatName set it gives
                // "Name Label".
                this.statText.text = Localizer.Get( this.LinkedStat.NameLocaKey ) + ( this.addColon ? ":" : string.Empty) + " "+ Localizer.Get( stringKey );
            }
            else
            {
                this.statText.text = Localizer.Get( stringKey );
            }
        }

        protected override void RefreshValue( float newValue )
        {
            this.RefreshText();
        }
    }
}
