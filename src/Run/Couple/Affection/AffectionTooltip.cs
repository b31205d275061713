/*
 * Tooltip showing a married couple's affection, the resources it earns, and the couple's baby
 * chances with trait and age modifiers. SetContent binds the couple and listens for
 * marital-situation changes, so an open tooltip refreshes or hides itself. Localization changes
 * redraw it while it has follow data. RefreshContent rebuilds the description from CoupleAffection
 * and CoupleExpectBabyCalculation.
 */
using Framework;
using Kingdom.Run.Town;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Couple.Affection
{
    public class AffectionTooltip : TooltipBase
    {
        [SerializeField] private DataColorDictionary traitsBonusColors;
        [SerializeField] private TextMeshProUGUI descriptionText;
        
        public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;
        public Couple LinkedCouple { get; private set; }

        private CoupleAffectionSettings CoupleAffectionSettings => TPSingleton<TownManager>.Instance.DatingOwner.CoupleAffectionSettings;

        /// <summary>
        /// Moves the marital-situation handler from the previous couple to the new one; null just
        /// unbinds.
        /// </summary>
        public void SetContent(Couple newCouple)
        {
            if (LinkedCouple != null) {
                LinkedCouple.OnMaritalSituationChanged -= RefreshOnMaritalSituationChanged;
            }
            
            LinkedCouple = newCouple;

            if (LinkedCouple != null) {
                LinkedCouple.OnMaritalSituationChanged += RefreshOnMaritalSituationChanged;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            Localizer.onLocalize += RefreshTextAndMove;
        }

        protected override bool CanBeDisplayed()
        {
            // Needs an owner and a married couple. The displayer checks only for the owner, so an
            // unmarried couple is still refused here.
            return LinkedCouple is { Owner: not null } && LinkedCouple.IsMarried();
        }

        protected override void RefreshContent()
        {
            RefreshText();
        }

        private void OnDestroy()
        {
            Localizer.onLocalize -= RefreshTextAndMove;
        }
        
        private string GetTraitsBonusColoredString(float traitsBonus)
        {
            // Zero stays plain text. Other values are scaled to percent and colored by sign: 0.15
            // gets PositiveBonus on 15, and -1 gets NegativeBonus on -100.
            if (traitsBonus == 0) return traitsBonus.ToString();

            return "<color=#" 
                   + traitsBonusColors.GetColorHexCodeById(traitsBonus >= 0 ? "PositiveBonus" : "NegativeBonus") 
                   + ">" + (traitsBonus * 100).ShowAsBonus(true) + "</color>";
        }
        
        private string GetAgeMalusColoredString(float ageMalus)
        {
            // A multiplier of 1 stays plain; any other value, such as 0.8, is shown unscaled in
            // the negative color.
            if (ageMalus == 1) return ageMalus.ToString();

            return "<color=#" + traitsBonusColors.GetColorHexCodeById("NegativeBonus") + ">" + ageMalus + "</color>";
        }

        private void RefreshText()
        {
            if (LinkedCouple == null) return;
            
            var traitsBonus = CoupleExpectBabyCalculation.GetCoupleExpectBabyChancesTraitsBonus(LinkedCouple);

            // Traits that rule out a baby override the bonus with -1.
            if (CoupleExpectBabyCalculation.CheckIfCoupleCantExpectBabyWithTraits(LinkedCouple)) {
                traitsBonus = -1;
            }

            var affection = LinkedCouple.CoupleAffection.GetAffection();
            // Chances and affection are shown as whole percents: 0.234 gives 23, and an affection
            // of 0.456 gives "46".
            var chancesMin = Mathf.RoundToInt(CoupleExpectBabyCalculation.GetExpectBabyChances(LinkedCouple)*100);
            descriptionText.text = Localizer.Format("MarriedCouple_AffectionGaugeTooltip_Description", 
                                                    (Mathf.RoundToInt(affection*100)).ToString(), 
                                                    LinkedCouple.CoupleAffection.GetEarnedResourcesString(), 
                                                    chancesMin,
                                                    GetTraitsBonusColoredString(traitsBonus),
                                                    GetAgeMalusColoredString(CoupleExpectBabyCalculation.GetCoupleAgeMalusMultiplier(LinkedCouple)));
        }
        
        private void RefreshTextAndMove()
        {
            // After a localization change, the tooltip redraws only when its follow element has
            // follow data.
            if (DirectedFollowElement.CurrentFollowDatas != null) {
                Refresh();
            }
        }

        private void RefreshOnMaritalSituationChanged()
        {
            if (LinkedCouple == null) return;
            
            // A hidden tooltip ignores the change. A shown one redraws if the couple still has an
            // owner and is married, and hides otherwise.
            if (Displayed) {
                if (CanBeDisplayed()) {
                    RefreshContent();
                }
                else {                    
                    Hide();
                }
            }
        }
    }
}
