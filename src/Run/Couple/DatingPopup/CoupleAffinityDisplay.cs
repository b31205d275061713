/*
 * Shows a couple's affinity as localized text over a tinted background and supplies the content of
 * the tooltip about it. The display is bound either to a Couple or to a pair of villagers through
 * the two ChangeCouple overloads. A set couple always wins over the pair, both for the affinity
 * value and for the tooltip targets. Refresh maps the affinity to one index that selects both the
 * background color and the text key, so the color and string tables must be ordered alike. Start
 * registers the component as its tooltip displayer's client, and Refresh raises OnRefreshTooltip
 * afterwards.
 */
using Framework;
using Kingdom.Application.Localisation;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Affinity;
using Kingdom.Run.Villager.Affinity.Display;
using System;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class CoupleAffinityDisplay : DynamicLocalizedMonoBehaviour, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipValueClient, ITooltipComputationClient, ITooltipEffectsClient, IClientUtilsRemoteEvent
    {
        /// <summary>
        /// Starts as an empty delegate, so TriggerRefreshTooltip can invoke it with no null check
        /// even when nothing has subscribed.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        public Couple LinkedCouple { get; private set; }
        public Villager.Villager FirstVillager { get; private set; }
        public Villager.Villager SecondVillager { get; private set; }

        [SerializeField] TextMeshProUGUI affinityValueText;
        [SerializeField] Image textBG;
        [SerializeField] DataColorTable colorTable;
        [SerializeField] DataStringTable textKeyTable;
        [SerializeField] DataFloatToIntTable thresholdsTable;
        [SerializeField] TPGenericTooltipDisplayer affinityDisplayTooltipDisplayer;

        /// <summary>
        /// Written by Refresh and read by RefreshText, so the text key is looked up without
        /// recomputing affinity; it stays 0 until the first Refresh.
        /// </summary>
        int affinityIndex;

        /// <summary>
        /// Only swaps the couple: the villager pair is left as it was but is ignored while
        /// LinkedCouple is non-null. Nothing is redrawn until Refresh is called.
        /// </summary>
        public void ChangeCouple( Couple newCouple )
        {
            if (newCouple == LinkedCouple)
                return;
            LinkedCouple = newCouple;
        }

        /// <summary>
        /// The pair is only used while LinkedCouple is null, so to show a pair after a couple,
        /// clear the couple first with ChangeCouple(null).
        /// </summary>
        public void ChangeCouple( Villager.Villager newFirstVillager, Villager.Villager newSecondVillager )
        {
            if (newFirstVillager == FirstVillager && newSecondVillager == SecondVillager)
                return;
            FirstVillager = newFirstVillager;
            SecondVillager = newSecondVillager;
        }

        public void Refresh()
        {
            // The index must be computed first, because the color lookup below and RefreshText
            // both read it.
            affinityIndex = thresholdsTable.GetValue(GetCoupleAffinity());

            if( textBG != null )
                textBG.color = colorTable.GetColorAt(affinityIndex);
            RefreshText();
            TriggerRefreshTooltip();
        }

        protected override void RefreshText()
        {
            // Falls back to an empty string when the localizer returns null, so the label is never
            // assigned null.
            affinityValueText.text = Localizer.Get(textKeyTable.GetStringAt(affinityIndex)) ?? "";
        }

        /// <summary>
        /// Priority example: with a couple set, its stored affinity is returned; with no couple but
        /// both villagers set, it is computed live for the pair; with no couple and a villager
        /// missing, the result is 0.
        /// </summary>
        float GetCoupleAffinity()
        {
            if (LinkedCouple != null)
                return LinkedCouple.CoupleAffinity.GetAffinity();
            if (FirstVillager != null && SecondVillager != null)
                return CoupleAffinityCalculation.GetAffinity(FirstVillager, SecondVillager, false);
            return 0f;
        }

        void Start()
        {
            affinityDisplayTooltipDisplayer?.SetTooltipClient(this, true);
        }

        /// <summary>
        /// These follow the same priority as GetCoupleAffinity, so the tooltip breakdown describes
        /// the same two villagers as the displayed value.
        /// </summary>
        Villager.Villager FirstTarget => LinkedCouple != null ? LinkedCouple.Owner : FirstVillager;
        Villager.Villager SecondTarget => LinkedCouple != null ? LinkedCouple.Partner : SecondVillager;

        public bool CanDisplayTooltip() => FirstTarget != null && SecondTarget != null;

        /// <summary>
        /// The comparison is strict: an affinity of 0.51 gets the positive effect line, and exactly
        /// 0.5 gets the negative one.
        /// </summary>
        public EffectsTooltipData[] GetEffectsTooltipTexts() => new EffectsTooltipData[]{new EffectsTooltipData(GetCoupleAffinity() > 0.5f ? Localizer.Get("CoupleAffinity_Tooltip_PositiveEffect") : Localizer.Get("CoupleAffinity_Tooltip_NegativeEffect")) };

        /// <summary>
        /// Returns null when a target is missing. Otherwise it builds one base-chance line at
        /// importance 0 and three bonus lines at importance 1, each bonus accumulated by ref from
        /// 0.
        /// </summary>
        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            if (!CanDisplayTooltip())
                return null;

            float topicPercentage = 0f;
            CoupleAffinityCalculation.ComputeTopics(FirstTarget, SecondTarget, ref topicPercentage, false);

            float naturalBonus = 0f;
            CoupleAffinityCalculation.ComputeNaturalAffinityBonus(FirstTarget, SecondTarget, ref naturalBonus, false);

            float specialBonus = 0f;
            // specialBonus gathers three contributions: the special bonus in both directions plus
            // the trait bonus. For example 0.05 + 0.02 + 0.03 is shown as a single "Trait" line of
            // 0.10.
            CoupleAffinityCalculation.ComputeAffinitySpecialBonus(FirstTarget, SecondTarget, ref specialBonus, false);
            CoupleAffinityCalculation.ComputeAffinitySpecialBonus(SecondTarget, FirstTarget, ref specialBonus, false);
            CoupleAffinityCalculation.ComputeTraitBonus(FirstTarget, SecondTarget, ref specialBonus, false);
            return new[]
            {
                new ImportanceString(Localizer.Format("CoupleAffinity_Tooltip_Computation_Base", CoupleAffinityCalculation.AffinitySettings.BaseChance.ShowAsPercentage()), 0),
                new ImportanceString(Localizer.Format("CoupleAffinity_Tooltip_Computation_Topic",topicPercentage.ShowAsBonusPercentage(true)), 1),
                new ImportanceString(Localizer.Format("CoupleAffinity_Tooltip_Computation_Natural",naturalBonus.ShowAsBonusPercentage(true)), 1),
                new ImportanceString(Localizer.Format("CoupleAffinity_Tooltip_Computation_Trait", specialBonus.ShowAsBonusPercentage(true)), 1),
            };
        }

        public string GetTotalValueTooltipText() => GetCoupleAffinity().ShowAsPercentage();

        public StringCanDisplayTrait GetDescriptionTooltipText() => Localizer.Get("CoupleAffinity_Tooltip_Description");

        public string GetTitleTooltipText() => Localizer.Get("CoupleAffinity_Tooltip_Title");

        public void TriggerRefreshTooltip() => OnRefreshTooltip();
    }
}
