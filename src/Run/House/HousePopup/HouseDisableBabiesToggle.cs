/*
 * Drives a paid toggle that sets a married couple to stop having babies. ChangeLiveable binds it
 * to a home, and ChangeFamilyEventAndRefresh moves the Refresh subscriptions to the home's current
 * family, its couple and the owner and partner. Those subscriptions cover stats, birthdays,
 * traits, children and affection, so the toggle's state is recomputed whenever one of them
 * changes. When the toggle is switched on and is interactable, the cost is paid, the spent amount
 * is reported through OnResourceChanged as a negative value, and the couple's force-no-babies flag
 * is changed. The tooltip members supply localized title, description, effect and emphasis text,
 * and subclasses can override them.
 */
using System;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Family;
using Kingdom.Run.Resource;
using Kingdom.Run.Couple;
using Kingdom.Run.Misc;
using Kingdom.Run.Town;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using TPLib.Localization;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HouseDisableBabiesToggle : ToggleCostDisplay, IChangeResourceDisplay,
                                            ITooltipTitleClient, ITooltipDescriptionClient, ITooltipEffectsClient, IClientUtilsRemoteEvent, ITooltipEmphasisClient
    {
        public ILiveable LinkedHouse { get; private set; }

        public event Action<ResourceAmount[]> OnResourceChanged = amounts => { };

        /// <summary>
        /// True only while the couple is not already forcing no babies, so only the switch to on
        /// pays and changes the flag.
        /// </summary>
        protected virtual bool CanChangeForceNoBabies => !LinkedHouse.Family.MarriedCouple.IsForcingNoBabies;
        /// <summary>
        /// False when there is no home or family. Otherwise the couple must be married, have a baby
        /// chance above zero, and be able to pay the cost.
        /// </summary>
        protected override bool IsInteractable => LinkedHouse?.Family != null && LinkedHouse.Family.MarriedCouple.IsMarried() && LinkedHouse.Family.MarriedCouple.GetExpectBabyChances(false) > 0 && ResourceCost.IsPayable();
        /// <summary>
        /// Read from the TownManager singleton; a subclass overrides this to null for a free
        /// toggle.
        /// </summary>
        protected virtual Kingdom.Run.Resource.ResourceCost ToggleUsedCost => TPSingleton<TownManager>.Instance.DatingOwner.CoupleParenthoodSettings.ForceNoBabiesCost;

        [SerializeField] private TPGenericTooltipDisplayer toggleTooltipDisplayer;

        /// <summary>
        /// Null when no TownManager exists, in which case every stat subscription below is skipped.
        /// </summary>
        private static CoupleParenthoodSettings CoupleParenthoodSettings => TPSingleton<TownManager>.Exist() ? TPSingleton<TownManager>.Instance.DatingOwner.CoupleParenthoodSettings : null;
        /// <summary>
        /// The family, owner and partner subscribed last time, kept so their handlers can be
        /// removed on the next change.
        /// </summary>
        private Family.Family previousFamily;
        private Villager.Villager previousOwner;
        private Villager.Villager previousPartner;

        public void ChangeLiveable(ILiveable newLiveable)
        {
            // Rebinding the same home returns early and does not refresh.
            if (newLiveable == LinkedHouse)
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

            // The cost and LinkedHouse are set before the family refresh so Refresh already sees
            // the new cost and home.
            ChangeCost(newLiveable != null ? ToggleUsedCost : null);
            LinkedHouse = newLiveable;

            // Passing null removes the family subscriptions and leaves none in place.
            ChangeFamilyEventAndRefresh(newLiveable != null ? newLiveable.Family : null);
        }

        public virtual void OnChangeForceNoBabiesChangedValue(bool isOn)
        {
            // The toggle's visual state follows the click even when the guard below stops any
            // effect.
            CostExtendedToggle.ToggleValueChanged(isOn);
            if (!IsInteractable) return;
            if (isOn && CanChangeForceNoBabies)
            {
                if (ResourceCost != null)
                {
                    ResourceCost.Pay();
                    // A cost of Amount 5 is reported as ResourceAmount(Resource, -5) after it is
                    // paid.
                    OnResourceChanged.Invoke(new[] { new ResourceAmount(ResourceCost.Resource, -ResourceCost.Amount) });
                }
                LinkedHouse.Family.MarriedCouple.ChangeForceNoBabies();
            }
        }

        protected virtual void RefreshUiState(Family.Family newFamily)
        {
            // Sets the value without notifying, so OnChangeForceNoBabiesChangedValue is not run
            // again and nothing is paid.
            CostToggle.SetIsOnWithoutNotify(newFamily.MarriedCouple.IsForcingNoBabies);
            CostExtendedToggle?.ToggleValueChanged(newFamily.MarriedCouple.IsForcingNoBabies);
        }

        private void Start()
        {
            // Registers this component as the source of the toggle tooltip's text.
            toggleTooltipDisplayer?.SetTooltipClient(this);
        }

        private void ChangeFamilyEventAndRefresh(Family.Family family)
        {
            if (previousFamily != null)
            {
                previousFamily.OnThisFamilyChanged -= Refresh;
                previousFamily.OnChildrenChanged -= Refresh;
                previousFamily.MarriedCouple.OnMaritalSituationChanged -= Refresh;
                previousFamily.MarriedCouple.OnIsForcingNoBabiesChanged -= Refresh;
                previousFamily.MarriedCouple.CoupleAffection.OnAffectionChanged -= Refresh;
            }

            if (previousOwner != null)
            {
                // Stat handlers are removed under the same settings check that guarded adding
                // them.
                if (CoupleParenthoodSettings != null)
                {
                    previousOwner.StatsOwner.GetStatById(CoupleParenthoodSettings.LinkedStat.Id).OnStatChanged -= Refresh;
                }
                previousOwner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
                previousOwner.TraitsOwner.OnTraitsChanged -= Refresh;
            }

            if (previousPartner != null)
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
                family.OnChildrenChanged += Refresh;
                family.MarriedCouple.OnMaritalSituationChanged += Refresh;
                family.MarriedCouple.OnIsForcingNoBabiesChanged += Refresh;
                family.MarriedCouple.CoupleAffection.OnAffectionChanged += Refresh;
                if (CoupleParenthoodSettings != null)
                {
                    family.MarriedCouple.Owner.StatsOwner.GetStatById(CoupleParenthoodSettings.LinkedStat.Id).OnStatChanged += Refresh;
                }

                family.MarriedCouple.Owner.Identity.PhysicalIdentity.PhysicalAging.OnBirthday += Refresh;
                family.MarriedCouple.Owner.TraitsOwner.OnTraitsChanged += Refresh;

                // The partner exists only for a married couple, so the owner is recorded
                // unconditionally and the partner conditionally.
                previousOwner = family.MarriedCouple.Owner;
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

            // Runs one refresh after rewiring. The toggle's on state is synced only for married
            // couples, whose flag it shows.
            Refresh();
            if (family != null && family.MarriedCouple.IsMarried())
            {
                RefreshUiState(family);
            }

            // Updated last so the next call removes handlers from this family.
            previousFamily = family;
        }

        // Tooltips
        public event Action OnRefreshTooltip = () => { };
        public virtual bool CanDisplayTooltip()
        {
            // Always true here; subclasses may narrow it.
            return true;
        }

        public virtual EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            return new EffectsTooltipData[] {new EffectsTooltipData(Localizer.Get("HousePopup_Tooltip_NoBabiesButton_Effect"))};
        }

        public virtual StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("HousePopup_Tooltip_NoBabiesButton_Description");
        }


        public virtual string GetTitleTooltipText()
        {
            return Localizer.Get("HousePopup_Tooltip_NoBabiesButton_Title");
        }

        public void TriggerRefreshTooltip()
        {
            OnRefreshTooltip.Invoke();
        }

        public string GetEmphasisTooltipText()
        {
            // Returns null when the toggle is interactable or the baby chance is above zero. The
            // emphasis text therefore appears only when the toggle is blocked and the chance is
            // zero or less.
            if (IsInteractable || (!IsInteractable && LinkedHouse.Family.MarriedCouple.GetExpectBabyChances(false) > 0))
            {
                return null;
            }

            return Localizer.Get("HousePopup_Tooltip_NoBabiesButton_Emphasis");
        }
        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return null;
        }
    }
}
