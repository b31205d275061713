/*
 * Couple event effect that raises a married couple's affection by affectionGained. When
 * localization keys exist, it also records a history line naming both partners in random order,
 * with the gain as a colored percentage.
 */
using Framework;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Couple.CoupleEvent
{
    [System.Serializable]
    public class IncreaseAffectionCoupleEffect : CoupleEventEffect
    {
        [SerializeField] private float affectionGained = .1f;

        public float AffectionGained => affectionGained;

        bool random;
        string nameFirstParam, nameSecondParam;
        
        public override string EffectDescriptionLoca
        {
            // The gain is shown as a whole percent, so the default 0.1 gives 10.
            get => TPLib.Localization.Localizer.Format(EffectDescriptionKey, Mathf.RoundToInt((affectionGained * 100)));
        }

        public override void TriggerEffect(MarriedCouple marriedCouple)
        {
            // A null couple also skips base.TriggerEffect.
            if (marriedCouple == null) return;
            
            base.TriggerEffect(marriedCouple);
            
            if (HasLocaKeys)
            {
                // A coin flip decides whether the owner or the partner is named first; the choice
                // and both names are kept in fields of this effect.
                random = Framework.Extensions.RandomBool();
                nameFirstParam = random ? marriedCouple.Owner.Identity.FirstName : marriedCouple.Partner.Identity.FirstName;
                nameSecondParam = random ? marriedCouple.Partner.Identity.FirstName : marriedCouple.Owner.Identity.FirstName;
                // The third parameter is the absolute gain times 100, rounded and bold in the
                // history's good color: 0.1 gives 10.
                marriedCouple.CoupleHistory.AddHistoryLine(new TPLib.Localization.Localizer.ParameterizedLocalizationLine(GetLocaKey(), new string[3]
                {
                    nameFirstParam,
                    nameSecondParam,
                    "<b><color=#"+ TPLib.TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.GetGoodColorCode() +">" + Mathf.Round(Mathf.Abs(AffectionGained)*100) + "</color></b>"
                }));
            }
            
            // Applied whether or not a history line was written.
            marriedCouple.CoupleAffection.TryIncreaseAffection(affectionGained);
        }
    }
}
