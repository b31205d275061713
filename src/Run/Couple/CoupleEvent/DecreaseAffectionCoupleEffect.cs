/*
 * Lowers a couple's affection by a fixed configured amount. It can also record a history line that
 * names the two spouses in random order. The description and the history line both show the amount
 * as a whole percentage.
 */
using System;
using Framework;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Couple.CoupleEvent
{
    [System.Serializable]
    public class DecreaseAffectionCoupleEffect : CoupleEventEffect
    {
        /// <summary>
        /// This is a fraction. 0.1 is displayed as 10, because RoundToInt(0.1 * 100) = 10.
        /// </summary>
        [SerializeField] private float affectionLost = 0.1f;

        /// <summary>
        /// These hold the random name order chosen on the last trigger.
        /// </summary>
        private bool random;
        private string nameFirstParam;
        private string nameSecondParam;

        public float AffectionLost => this.affectionLost;

        public override string EffectDescriptionLoca => Localizer.Format(EffectDescriptionKey, Mathf.RoundToInt(this.affectionLost * 100));

        public override void TriggerEffect(MarriedCouple marriedCouple)
        {
            // Unlike the topic effects, this does not check whether the couple is still married.
            if (marriedCouple == null)
            {
                return;
            }
            base.TriggerEffect(marriedCouple);
            
            if (HasLocaKeys)
            {
                // A true result names the owner first and a false result names the partner first,
                // so the sentence reads either way round.
                random = Extensions.RandomBool();
                this.nameFirstParam = random ? marriedCouple.Owner.Identity.FirstName : marriedCouple.Partner.Identity.FirstName;
                this.nameSecondParam = random ? marriedCouple.Partner.Identity.FirstName : marriedCouple.Owner.Identity.FirstName;

                // Abs keeps the displayed number positive even if the configured value is
                // negative. For example, -0.25 shows as 25 in the bad colour.
                marriedCouple.CoupleHistory.AddHistoryLine(new Localizer.ParameterizedLocalizationLine(GetLocaKey(), this.nameFirstParam, this.nameSecondParam, "<b><color=#" + TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.GetBadColorCode() + ">"+ Mathf.Round(Mathf.Abs(this.affectionLost) * 100) + "</color></b>"));
            }
            // The history line is written before this call and regardless of its result.
            marriedCouple.CoupleAffection.TryDecreaseAffection(this.affectionLost);
        }
    }
}
