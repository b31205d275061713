/*
 * Inverts the no-babies toggle into a free allow-babies toggle. It is on while the couple is not
 * forcing no babies and is interactable for any married couple. Switching it on changes the
 * force-no-babies flag only while that flag is set. The null cost is what ChangeLiveable passes to
 * ChangeCost.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Family;
using Kingdom.Run.Resource;
using Kingdom.Run.Couple;
using Kingdom.Run.Misc;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HouseEnableBabiesToggle : HouseDisableBabiesToggle
    {
        protected override bool IsInteractable => LinkedHouse?.Family != null && LinkedHouse.Family.MarriedCouple.IsMarried();
        /// <summary>
        /// True only while no babies is forced, so switching on lifts that setting.
        /// </summary>
        protected override bool CanChangeForceNoBabies => LinkedHouse.Family.MarriedCouple.IsForcingNoBabies;
        protected override ResourceCost ToggleUsedCost => null;

        public override void Refresh()
        {
            base.Refresh();
            // The tooltip is refreshed only when the base allows refreshing.
            if (!CanRefresh) return;
            TriggerRefreshTooltip();
        }

        protected override void RefreshUiState(Family.Family newFamily)
        {
            if (newFamily == null) return;
            // The on state is the negation of the flag the base class shows.
            CostToggle.SetIsOnWithoutNotify(!newFamily.MarriedCouple.IsForcingNoBabies);
            CostExtendedToggle?.ToggleValueChanged(!newFamily.MarriedCouple.IsForcingNoBabies);
        }

        public override bool CanDisplayTooltip()
        {
            return LinkedHouse != null && LinkedHouse.Family != null && LinkedHouse.Family.MarriedCouple.IsMarried();
        }

        public override EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            if (!CanDisplayTooltip())
                return null;

            // Fills the effect text with the couple's baby-chance percentage string.
            return new EffectsTooltipData[] { new EffectsTooltipData(Localizer.Format("HousePopup_Tooltip_GoBabiesButton_Effect", LinkedHouse.Family.MarriedCouple.GetExpectBabyChancesPercentageString())) };
        }

        public override StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("HousePopup_Tooltip_GoBabiesButton_Description");
        }


        public override string GetTitleTooltipText()
        {
            return Localizer.Get("HousePopup_Tooltip_GoBabiesButton_Title");
        }
    }
}
