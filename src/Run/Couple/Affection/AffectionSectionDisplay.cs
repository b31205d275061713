/*
 * Tooltip client for one section of the affection gauge, chosen by sectionIndex. It reads
 * ResourceEarnedRanges from the couple affection settings on the town's dating owner. From them it
 * builds a title out of the section's bounds and an effects line comparing this section with the
 * next. Start registers the component with its tooltip displayer, and TriggerRefreshTooltip raises
 * OnRefreshTooltip.
 */
using System;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Town;
using Framework;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Couple.Affection
{
    public class AffectionSectionDisplay : MonoBehaviour, ITooltipTitleClient, ITooltipEffectsClient
    {
        [SerializeField] private TPGenericTooltipDisplayer sectionTooltipDisplayer;
        [Range(0,10), SerializeField] private int sectionIndex;
        
        private static CoupleAffectionSettings CoupleAffectionSettings => TPSingleton<TownManager>.Instance.DatingOwner.CoupleAffectionSettings;

        public bool CanDisplayTooltip()
        {
            return true;
        }

        public event Action OnRefreshTooltip = delegate { };

        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            if (!CanDisplayTooltip()) {
                return null;
            }

            // This entry and the next are both read below, so the list needs more than
            // sectionIndex + 1 entries. Section 2 reads entries 2 and 3 and needs at least four;
            // with fewer, no effects are shown.
            if (CoupleAffectionSettings.ResourceEarnedRanges == null || CoupleAffectionSettings.ResourceEarnedRanges.Count <= sectionIndex + 1) {
                return null;
            }
            
            // The parameters, in order, are: DaysCountToProduceResources divided by 30 and
            // rounded, the earned-resources string for level sectionIndex + 1, and the love bonus
            // as a percentage for this section's range and for the next one.
            var description = Localizer.Format("MarriedCouple_AffectionGaugeTooltip_EffectRange", 
                                               new [] { Mathf.RoundToInt(TPSingleton<TownManager>.Instance.DatingOwner.CoupleAffectionSettings.DaysCountToProduceResources / 30f).ToString(),
                CoupleAffection.GetEarnedResourcesString(sectionIndex+1, true).ToString(),
                CoupleExpectBabyCalculation.GetCoupleLoveBonus(CoupleAffectionSettings.ResourceEarnedRanges[sectionIndex].Range).ShowAsBonusPercentage(true),
                CoupleExpectBabyCalculation.GetCoupleLoveBonus(CoupleAffectionSettings.ResourceEarnedRanges[sectionIndex+1].Range).ShowAsBonusPercentage(true)});
            
            return new [] { new EffectsTooltipData(description) };
        }

        public string GetTitleTooltipText()
        {
            if (CoupleAffectionSettings.ResourceEarnedRanges == null || CoupleAffectionSettings.ResourceEarnedRanges.Count <= sectionIndex + 1) {
                return null;
            }
            
            // The first section shows only one bound, taken from entry 1. Later sections show
            // their own bound and the next entry's.
            if (sectionIndex == 0)
            {
                return Localizer.Format("MarriedCouple_AffectionGaugeTooltip_Title_FirstSection", 
                    CoupleAffectionSettings.ResourceEarnedRanges[1].Range.ShowAsPercentage());
            }
            
            return Localizer.Format("MarriedCouple_AffectionGaugeTooltip_Title_Section", 
                CoupleAffectionSettings.ResourceEarnedRanges[sectionIndex].Range.ShowAsPercentage(),
                CoupleAffectionSettings.ResourceEarnedRanges[sectionIndex+1].Range.ShowAsPercentage());
        }

        private void Start()
        {
            sectionTooltipDisplayer?.SetTooltipClient(this);
        }
        
        public void TriggerRefreshTooltip()
        {
            OnRefreshTooltip?.Invoke();
        }
    }
}
