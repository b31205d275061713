/*
 * Picks an icon by threshold: a float-to-int table maps the stat's current ratio to a sprite
 * index.
 */
namespace Kingdom.Run.Stat.Display
{
    using UnityEngine;
    using TPLib;
    using UnityEngine.UI;

    public class StatRatioSpriteDisplay : StatDisplay
    {
        [SerializeField]
        private Image statIcon;
        [SerializeField]
        private DataFloatToIntTable statThresholds;
        [SerializeField]
        private DataSpriteTable thresholdsSprites;
        [SerializeField, Tooltip("If true it will show as an average, only works for StatGroup !")]
        private bool isAnAverage = false;

        protected override void RefreshValue( float newValue )
        {
            // The average ratio is used only when the flag is set and the stat is a StatGroup;
            // otherwise the stat's own ratio applies.
            float currentRatio = this.isAnAverage && LinkedStat is StatGroup st ? st.GetAverageCurrentRatio() : this.LinkedStat.GetCurrentRatio();
            int index = this.statThresholds.GetValue( currentRatio );
            // An index past the end of the sprite table keeps the previous sprite.
            if (index < this.thresholdsSprites._Sprites.Length)
            {
                statIcon.sprite = this.thresholdsSprites.GetSpriteAt( index );
            }
        }
    }
}
