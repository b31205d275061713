/*
 * Fills an image in proportion to where the value sits between the stat's boundaries x and y.
 */
namespace Kingdom.Run.Stat.Display
{
    using UnityEngine;
    using UnityEngine.UI;
    using TPLib;

    public class StatGaugeDisplay : StatDisplay
    {
        [SerializeField]
        Image valueImage = null;

        protected override void RefreshValue( float newValue )
        {
            if ( LinkedStat == null ) return;
            float stepValueLength = this.LinkedStat.Boundaries.y - this.LinkedStat.Boundaries.x;
            float localValue = newValue - this.LinkedStat.Boundaries.x;//step min is always 0 :p
            // For boundaries 10..30 and a value of 15, the fill is 5 / 20 = 0.25.
            this.valueImage.fillAmount = localValue / stepValueLength;
        }
    }
}
