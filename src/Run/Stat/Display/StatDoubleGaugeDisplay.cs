namespace Kingdom.Run.Stat.Display
{
    using UnityEngine;
    using UnityEngine.UI;
    using TPLib;
    using Framework;

    public class StatDoubleGaugeDisplay : StatDisplay
    {
        [SerializeField]
        Image negativeGauge = null;
        [SerializeField]
        Image positiveGauge = null;

        private float midValue;
        private float length = 100;

        /// <summary>
        /// Fills from the midpoint. A value equal to midValue hides both gauges.
        /// </summary>
        protected override void RefreshValue( float newValue )
        {
            this.positiveGauge.gameObject.SetActive( newValue > midValue );
            this.negativeGauge.gameObject.SetActive( newValue < midValue );
            if ( newValue > midValue )
            {
                // The fill is the offset from midValue over half the length, so for a range
                // such as -50..50 with length 100, 25 gives a fill of 0.5.
                positiveGauge.fillAmount = ( (newValue - midValue) / (length/2f) );
            }
            else if ( newValue < midValue )
            {
                negativeGauge.fillAmount = Mathf.Abs( (newValue - midValue) / (length/2f) );
            }
        }

        protected override bool TrySwitchLinkedStat( Stat newStat )
        {
            if( !base.TrySwitchLinkedStat( newStat ) || newStat == null) return false;

            //compute the mid point value
            this.midValue = newStat.Boundaries.FindValueInRange( .5f );
            this.length = newStat.Boundaries.Length();


            return true;
        }

    }
}
