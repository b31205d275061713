/*
 * Fills an Image using the linked affection value as the fill fraction, and empties it when no
 * affection is bound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.Affection
{
    public class AffectionGaugeDisplay : AffectionDisplay
    {
        [SerializeField] private Image affectionGauge;
        
        public override void Refresh()
        {
            affectionGauge.fillAmount = LinkedAffection != null ? LinkedAffection.GetAffection() : 0;
        }
    }
}
