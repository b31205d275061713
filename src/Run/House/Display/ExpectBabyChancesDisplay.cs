/*
 * Shows the chance that the linked house's married couple expects a baby, as a color and a
 * localized label taken from threshold bands, and serves the tooltip that explains the figure.
 * ChangeLiveable follows the house's family changes, and ChangeFamilyEventAndRefresh moves every
 * event subscription from the old family, couple and spouses to the new ones. All of these events
 * call Refresh, which maps the chance to a band index, recolors, relabels and raises
 * OnRefreshTooltip. Tooltip content is given only when the house has a family whose couple is
 * married.
 */
using Framework;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Localisation;
using Kingdom.Run.Couple;
using Kingdom.Run.Family;
using Kingdom.Run.Villager;
using System;
using System.Text;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.House.Display
{
    public class ExpectBabyChancesDisplay : DynamicLocalizedMonoBehaviour, TooltipClassInterface.ITooltipTitleClient, TooltipClassInterface.ITooltipClient, GenericTooltipSystem.TooltipClientInterfaces.ITooltipDescriptionClient, GenericTooltipSystem.TooltipClientInterfaces.ITooltipValueClient, GenericTooltipSystem.TooltipClientInterfaces.ITooltipComputationClient, TooltipClassInterface.IClientUtilsRemoteEvent
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI chancesText;
        [SerializeField]
        private Image textBg;
        [SerializeField]
        private DataColorTable colorTable;
        [SerializeField]
        private DataStringTable textKeyTable;
        [SerializeField]
        private DataFloatToIntTable thresholdsTable;
        [SerializeField]
        private TPGenericTooltipDisplayer babyChancesTooltipDisplayer;
        private int babyChanceIndex;
        private Family.Family previousFamily;
        private Villager.Villager previousOwner;
        private Villager.Villager previousPartner;
        private StringBuilder computationString;
        private float bonus;
        public Kingdom.Run.House.ILiveable LinkedHouse { get; set; }

        /// <summary>
        /// Returns null when no TownManager exists, and then the stat subscriptions in
        /// ChangeFamilyEventAndRefresh are skipped.
        /// </summary>
        static CoupleParenthoodSettings CoupleParenthoodSettings
        {
            get
            {
                if (TPSingleton<Town.TownManager>.Exist())
                {
                    return TPSingleton<Town.TownManager>.Instance.DatingOwner.CoupleParenthoodSettings;
                }
                return null;
            }
        }

        /// <summary>
        /// LinkedHouse is assigned before the family handlers are swapped, so the refresh inside
        /// reads the new house.
        /// </summary>
        public void ChangeLiveable(Kingdom.Run.House.ILiveable newLiveable)
        {
            // Casting to object compares references only. Passing the house already linked returns
            // at once, so its handler is not added a second time.
            if ((object)newLiveable == (object)LinkedHouse)
            {
                return;
            }
            if (LinkedHouse != null)
            {
                LinkedHouse.OnFamilyChanged -= ChangeFamilyEventAndRefresh;
            }
            if (newLiveable != null)
            {
                newLiveable.OnFamilyChanged += ChangeFamilyEventAndRefresh;
            }
            LinkedHouse = newLiveable;
            ChangeFamilyEventAndRefresh((newLiveable != null) ? newLiveable.Family : null);
        }

        public void Refresh()
        {
            // Without a linked house or family, the chance is taken as 0 before the thresholds
            // table maps it to a band index. That index then selects both the background color and
            // the label key.
            babyChanceIndex = thresholdsTable.GetValue((LinkedHouse?.Family != null) ? LinkedHouse.Family.MarriedCouple.GetExpectBabyChances(false) : 0f);
            // The background image is optional. Unity's bool conversion also skips it when the
            // image has been destroyed.
            if ((bool)textBg)
            {
                textBg.color = colorTable.GetColorAt(babyChanceIndex);
            }
            RefreshText();
            TriggerRefreshTooltip();
        }

        protected override void RefreshText()
        {
            // A null result from the localizer becomes an empty string.
            chancesText.text = (Localizer.Get(textKeyTable.GetStringAt(babyChanceIndex)) ?? "");
        }

        /// <summary>
        /// The unsubscribe blocks use previousFamily, previousOwner and previousPartner as the last
        /// call recorded them, so they must run before those fields are overwritten below. Every
        /// handler is Refresh, so one change from any source recomputes the whole display.
        /// </summary>
        private void ChangeFamilyEventAndRefresh(Family.Family family)
        {
            if (previousFamily != null)
            {
                previousFamily.OnThisFamilyChanged -= Refresh;
                previousFamily.OnBabyExpected -= Refresh;
                previousFamily.OnChildrenChanged -= Refresh;
                previousFamily.MarriedCouple.OnMaritalSituationChanged -= Refresh;
                previousFamily.MarriedCouple.CoupleAffection.OnAffectionChanged -= Refresh;
            }
            if ((UnityEngine.Object)previousOwner != (UnityEngine.Object)null)
            {
                if (CoupleParenthoodSettings != null)
                {
                    previousOwner.StatsOwner.GetStatById(CoupleParenthoodSettings.LinkedStat.Id).OnStatChanged -= Refresh;
                }
                previousOwner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
                previousOwner.TraitsOwner.OnTraitsChanged -= Refresh;
            }
            if ((UnityEngine.Object)previousPartner != (UnityEngine.Object)null)
            {
                if (CoupleParenthoodSettings != null)
                {
                    previousPartner.StatsOwner.GetStatById(CoupleParenthoodSettings.LinkedStat.Id).OnStatChanged -= Refresh;
                }
                previousPartner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
                previousPartner.TraitsOwner.OnTraitsChanged -= Refresh;
            }
            if (family != null)
            {
                family.OnThisFamilyChanged += Refresh;
                family.OnBabyExpected += Refresh;
                family.OnChildrenChanged += Refresh;
                family.MarriedCouple.OnMaritalSituationChanged += Refresh;
                family.MarriedCouple.CoupleAffection.OnAffectionChanged += Refresh;
                if (CoupleParenthoodSettings != null)
                {
                    // The owner is always subscribed, to their parenthood stat (when the settings
                    // exist), their birthdays and their trait changes.
                    family.MarriedCouple.Owner.StatsOwner.GetStatById(CoupleParenthoodSettings.LinkedStat.Id).OnStatChanged += Refresh;
                }
                family.MarriedCouple.Owner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday += Refresh;
                family.MarriedCouple.Owner.TraitsOwner.OnTraitsChanged += Refresh;
                previousOwner = family.MarriedCouple.Owner;
                // A partner is followed only while the couple is married. Otherwise
                // previousPartner is cleared, so the next call has no partner to unsubscribe.
                if (family.MarriedCouple.IsMarried())
                {
                    if (CoupleParenthoodSettings != null)
                    {
                        family.MarriedCouple.Partner.StatsOwner.GetStatById(CoupleParenthoodSettings.LinkedStat.Id).OnStatChanged += Refresh;
                    }
                    family.MarriedCouple.Partner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday += Refresh;
                    family.MarriedCouple.Partner.TraitsOwner.OnTraitsChanged += Refresh;
                    previousPartner = family.MarriedCouple.Partner;
                }
                else
                {
                    previousPartner = null;
                }
            }
            else
            {
                previousOwner = null;
            }
            // Refresh runs before previousFamily is updated. It reads the family through
            // LinkedHouse, not through this field.
            Refresh();
            previousFamily = family;
        }

        void Start()
        {
            // Registers this component as the client of the optional tooltip displayer.
            babyChancesTooltipDisplayer?.SetTooltipClient(this, true);
        }

        public bool CanDisplayTooltip()
        {
            if (LinkedHouse != null && LinkedHouse.Family != null)
            {
                // Every tooltip getter below checks this, so an unmarried or missing couple yields
                // no computation lines and no total.
                return LinkedHouse.Family.MarriedCouple.IsMarried();
            }
            return false;
        }

        public GenericTooltipSystem.TooltipClientInterfaces.ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            if (!CanDisplayTooltip())
            {
                return null;
            }
            // The builder is reused across calls: it is created the first time and cleared on
            // later calls.
            computationString = computationString.NewOrClear();
            computationString.Append(Localizer.Format("HousePopup_Tooltip_BabyChances_Computation_Love", CoupleExpectBabyCalculation.GetCoupleLoveBonus(LinkedHouse.Family.MarriedCouple).ShowAsPercentage()));
            // The bonus field holds the trait bonus first and is then reused for the age
            // multiplier.
            bonus = CoupleExpectBabyCalculation.GetCoupleExpectBabyChancesTraitsBonus(LinkedHouse.Family.MarriedCouple);
            computationString.AppendLine();
            // A zero or positive trait bonus is written plainly. A negative one is wrapped in the
            // color passed to AppendWithColor.
            if (bonus >= 0f)
            {
                computationString.AppendFormatLocalised("HousePopup_Tooltip_BabyChances_Computation_Trait", bonus.ShowAsBonusPercentage(true));
            }
            else
            {
                computationString.AppendWithColor(Localizer.Format("HousePopup_Tooltip_BabyChances_Computation_Trait", bonus.ShowAsBonusPercentage(true)), "EE6150");
            }
            bonus = CoupleExpectBabyCalculation.GetCoupleAgeMalusMultiplier(LinkedHouse.Family.MarriedCouple);
            computationString.AppendLine();
            // The comparison is strict: a multiplier of 0.6 is written plainly, while 0.5 or
            // lower, for example 0.5, takes the colored branch.
            if (bonus > 0.5f)
            {
                computationString.AppendFormatLocalised("HousePopup_Tooltip_BabyChances_Computation_Age", bonus);
            }
            else
            {
                computationString.AppendWithColor(Localizer.Format("HousePopup_Tooltip_BabyChances_Computation_Age", bonus), "EE6150");
            }
            // The three lines (love, traits, age) are returned as one string with importance 1.
            return new GenericTooltipSystem.TooltipClientInterfaces.ImportanceString[1]
            {
                new GenericTooltipSystem.TooltipClientInterfaces.ImportanceString(computationString.ToString(), 1)
            };
        }

        public string GetTotalValueTooltipText()
        {
            if (!CanDisplayTooltip())
            {
                return string.Empty;
            }
            return LinkedHouse.Family.MarriedCouple.GetExpectBabyChancesPercentageString();
        }

        public GenericTooltipSystem.TooltipClientInterfaces.StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return (GenericTooltipSystem.TooltipClientInterfaces.StringCanDisplayTrait)Localizer.Get("HousePopup_Tooltip_BabyChances_Description");
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("HousePopup_Tooltip_BabyChances_Title");
        }

        /// <summary>
        /// Starting with an empty delegate means TriggerRefreshTooltip can invoke the event even
        /// with no subscribers.
        /// </summary>
        public event Action OnRefreshTooltip = delegate { };

        public void TriggerRefreshTooltip()
        {
            OnRefreshTooltip();
        }
    }
}
