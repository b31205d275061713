/*
 * Drives a paid button that makes a married couple in the bound home expect a baby. ChangeLiveable
 * subscribes to the home's family and size changes and sets the cost. ChangeFamilyEventAndRefresh
 * subscribes Refresh to the family's events and to the owner's and partner's birthdays, because
 * age can block the action. A click that passes the interactable check reports the spent amount,
 * pays, asks the family to expect a baby and raises the static force event. The tooltip texts hide
 * or explain the action when age blocks it or the home has no empty child slot.
 */
using System;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Misc;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Family;
using Kingdom.Run.Resource;
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HouseExpectBabyButton : ButtonCostDisplay, IChangeResourceDisplay,
      ITooltipTitleClient, ITooltipDescriptionClient, ITooltipEffectsClient, ITooltipTraitsClient,
      IClientUtilsRemoteEvent, ITooltipEmphasisClient
    {
        public ILiveable LinkedHouse { get; private set; }

        public event Action<ResourceAmount[]> OnResourceChanged = amounts => { };

        /// <summary>
        /// Requires the base condition, a family whose couple can expect a baby, and no age block.
        /// </summary>
        protected override bool IsInteractable => base.IsInteractable && LinkedHouse?.Family != null && LinkedHouse.Family.MarriedCouple.CanExpectBaby() && !CoupleExpectBabyCalculation.IsAgeBlockingForceBaby(LinkedHouse.Family.MarriedCouple);

        /// <summary>
        /// Null when no TownManager exists.
        /// </summary>
        private static CoupleParenthoodSettings CoupleParenthoodSettings => TPSingleton<TownManager>.Exist() ? TPSingleton<TownManager>.Instance.DatingOwner.CoupleParenthoodSettings : null;

        [SerializeField] private TPGenericTooltipDisplayer buttonTooltipDisplayer;

        private Family.Family previousFamily;
        private Villager.Villager previousOwner;
        private Villager.Villager previousPartner;

        public void ChangeLiveable(ILiveable newLiveable)
        {
            if (newLiveable == LinkedHouse)
            {
                return;
            }

            if (LinkedHouse != null)
            {
                LinkedHouse.OnFamilyChanged -= ChangeFamilyEventAndRefresh;
                // Size changes are tracked because the number of empty child slots affects the
                // tooltip.
                LinkedHouse.OnLiveableSizeChanged -= Refresh;
            }

            if (newLiveable != null)
            {
                newLiveable.OnFamilyChanged += ChangeFamilyEventAndRefresh;
                newLiveable.OnLiveableSizeChanged += Refresh;
            }

            ChangeCost(newLiveable != null ? TPSingleton<TownManager>.Instance.DatingOwner.CoupleParenthoodSettings.ForceExpectBabyCost : null);
            LinkedHouse = newLiveable;

            ChangeFamilyEventAndRefresh(newLiveable != null ? newLiveable.Family : null);
        }

        public void OnExpectBabyClick()
        {
            if (!IsInteractable) return;
            // The negative amount is reported before the cost is paid; a cost of Amount 3 is
            // reported as -3.
            OnResourceChanged.Invoke(new[] { new ResourceAmount(ResourceCost.Resource, -ResourceCost.Amount) });
            CoupleParenthoodSettings?.ForceExpectBabyCost.Pay();
            LinkedHouse.Family.TryExpectBaby();
            // After this family's own attempt, the static trigger on Family is raised.
            Family.Family.TriggerForceExpectBaby();
        }

        public override void Refresh()
        {
            base.Refresh();
            // The tooltip is refreshed only when the base allows refreshing.
            if (!CanRefresh) return;
            TriggerRefreshTooltip();
        }

        protected override void Start()
        {
            base.Start();
            buttonTooltipDisplayer?.SetTooltipClient(this);
        }

        private void ChangeFamilyEventAndRefresh(Family.Family family)
        {
            if (previousFamily != null)
            {
                previousFamily.OnThisFamilyChanged -= Refresh;
                previousFamily.MarriedCouple.OnMaritalSituationChanged -= Refresh;
                previousFamily.MarriedCouple.OnIsForcingNoBabiesChanged -= Refresh;
                previousFamily.OnChildrenChanged -= Refresh;
                previousFamily.OnBabyExpected -= Refresh;
            }

            // Only birthday handlers were added on villagers, so only those are removed.
            if (previousOwner != null)
            {
                previousOwner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
            }

            if (previousPartner != null)
            {
                previousPartner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
            }

            if (family != null)
            {
                family.OnThisFamilyChanged += Refresh;
                family.MarriedCouple.OnMaritalSituationChanged += Refresh;
                family.MarriedCouple.OnIsForcingNoBabiesChanged += Refresh;
                family.OnChildrenChanged += Refresh;
                family.OnBabyExpected += Refresh;
                family.MarriedCouple.Owner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday += Refresh;
                // The partner exists only when married, so the partner is recorded and subscribed
                // only in that case.
                previousOwner = family.MarriedCouple.Owner;
                if (family.MarriedCouple.IsMarried())
                {
                    family.MarriedCouple.Partner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday += Refresh;
                    previousPartner = family.MarriedCouple.Partner;
                }
                else
                {
                    previousPartner = null;
                }
            }
            else
            {
                // With no family, the owner reference is cleared so the next call removes nothing
                // from it.
                previousOwner = null;
            }

            Refresh();

            // Updated after Refresh so the next call unsubscribes this family.
            previousFamily = family;
        }

        // Tooltips
        public event Action OnRefreshTooltip = () => { };

        public bool CanDisplayTooltip()
        {
            return LinkedHouse != null && LinkedHouse.Family != null && LinkedHouse.Family.MarriedCouple.IsMarried();
        }

        public Trait[] GetTraitsForTooltip()
        {
            // Returns no traits when not married, when age blocks the action, or when the home has
            // no empty child slot.
            if (!CanDisplayTooltip() || CoupleExpectBabyCalculation.IsAgeBlockingForceBaby(LinkedHouse.Family.MarriedCouple) || LinkedHouse.GetEmptyChildSlots().Length == 0)
            {
                return null;
            }

            return !TPSingleton<TownManager>.Exist() ? null : new[] { TPSingleton<TownManager>.Instance.DatingOwner.CoupleParenthoodSettings.ExpectingBaby };
        }

        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            if (!CanDisplayTooltip() || CoupleExpectBabyCalculation.IsAgeBlockingForceBaby(LinkedHouse.Family.MarriedCouple) || LinkedHouse.GetEmptyChildSlots().Length == 0)
            {
                return null;
            }

            return new[] { new EffectsTooltipData(Localizer.Get("HousePopup_Tooltip_HaveBabyButton_Effect"))
                {
                    // The trait is attached only when the TownManager exists.
                    ShouldDisplayTrait = TPSingleton<TownManager>.Exist(),
                    Traits = TPSingleton<TownManager>.Exist() ? new[] { TPSingleton<TownManager>.Instance.DatingOwner.CoupleParenthoodSettings.ExpectingBaby.ToRefTrait(TPLib.UI.Direction.Middle, 1) } : null
                } };
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            if (!CanDisplayTooltip() || CoupleExpectBabyCalculation.IsAgeBlockingForceBaby(LinkedHouse.Family.MarriedCouple) || LinkedHouse.GetEmptyChildSlots().Length == 0)
            {
                return null;
            }

            return Localizer.Get("HousePopup_Tooltip_HaveBabyButton_Description");
        }


        public string GetTitleTooltipText()
        {
            return Localizer.Get("HousePopup_Tooltip_HaveBabyButton_Title");
        }

        public string GetEmphasisTooltipText()
        {
            if (!CanDisplayTooltip()) return null;
            // Age is checked before free slots, so an age block shows the first emphasis text even
            // if the home is also full.
            if (CoupleExpectBabyCalculation.IsAgeBlockingForceBaby(LinkedHouse.Family.MarriedCouple))
                return Localizer.Get("HousePopup_Tooltip_HaveBabyButton_Emphasis1");
            if (LinkedHouse.GetEmptyChildSlots().Length == 0)
                return Localizer.Get("HousePopup_Tooltip_HaveBabyButton_Emphasis2");

            return null;
        }
        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return null;
        }

        public void TriggerRefreshTooltip()
        {
            OnRefreshTooltip.Invoke();
        }
    }
}
