/*
 * A cost button for breaking up a married couple that also serves as its own tooltip client,
 * providing the title, description, traits and effects. ChangeCouple moves the marital-situation
 * and affection subscriptions from the old couple to the new one, sets the break-up cost from the
 * couple history settings (or null without a couple), then raises OnRefreshTooltip. Those
 * subscriptions raise the same event, so the tooltip rebuilds when the couple changes. Trait and
 * effect content is only produced while the couple is married. Start registers this button with
 * its tooltip displayer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Couple;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;
using Sirenix.Utilities;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    using Town;

    public class HousePopupBreakButton : ButtonCostDisplay, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipEffectsClient, ITooltipTraitsClient, IClientUtilsRemoteEvent
    {
        [SerializeField] private TPGenericTooltipDisplayer buttonTooltipDisplayer;

        public MarriedCouple LinkedCouple { get; private set; }

        public event Action OnRefreshTooltip = delegate { };

        /// <summary>
        /// A reused buffer for the joined trait names, cleared before each build.
        /// </summary>
        private readonly StringBuilder effectsString = new StringBuilder();

        public void ChangeCouple(MarriedCouple newCouple)
        {
            // The early return keeps the same couple from being subscribed twice.
            if (LinkedCouple == newCouple)
                return;

            if (LinkedCouple != null)
            {
                LinkedCouple.OnMaritalSituationChanged   -= TriggerRefreshTooltip;
                LinkedCouple.CoupleAffection.OnAffectionChanged -= TriggerRefreshTooltip;
            }

            if (newCouple != null)
            {
                newCouple.OnMaritalSituationChanged   += TriggerRefreshTooltip;
                newCouple.CoupleAffection.OnAffectionChanged += TriggerRefreshTooltip;
            }

            LinkedCouple = newCouple;
            ChangeCost(newCouple != null ? TownManager.Instance.DatingOwner.CoupleHistorySettings.BreakUpCost : null);
            TriggerRefreshTooltip();
        }

        public bool CanDisplayTooltip()
        {
            return LinkedCouple != null && LinkedCouple.IsMarried();
        }

        public Trait[] GetTraitsForTooltip()
        {
            // Returns the couple's current relation trait. When that relation's category is
            // Matrimony, it also adds at most the first two normal break-up traits. Example: with
            // three configured traits, indices 0 and 1 are added and the loop breaks at 2.
            if (!TownManager.Exist() || LinkedCouple == null || !LinkedCouple.IsMarried()) return null;

            var originTraits = new List<Trait>();
            if (LinkedCouple.Owner.SocialRelations.GetRelationWith(LinkedCouple.Partner) != null)
            {
                originTraits.Add(LinkedCouple.Owner.SocialRelations.GetRelationWith(LinkedCouple.Partner).GetCurrentTrait());
                if (LinkedCouple.Owner.SocialRelations.GetRelationWith(LinkedCouple.Partner).Category == SocialRelationOwner.EnumCategory.Matrimony)
                {
                    for (var i = 0; i < TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp.Length; i++)
                    {
                        if (i > 1) break;
                        originTraits.Add(TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp[i]);
                    }
                }
            }
            else
            {
                // With no relation between owner and partner, the result is null, not an empty
                // array.
                return null;
            }

            return originTraits.ToArray();
        }

        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            if (!TownManager.Exist() || LinkedCouple == null || !LinkedCouple.IsMarried()) return null;

            var tooltipDatas = new List<EffectsTooltipData>();

            // The first effect line names both spouses and the current relation trait. Its icon is
            // shown only when that trait exists.
            var linkedRelation = LinkedCouple.Owner.SocialRelations.GetRelationWith(LinkedCouple.Partner);
            if (linkedRelation == null) return null;
            var relation = linkedRelation.GetCurrentTrait();
            tooltipDatas.Add(new EffectsTooltipData(Localizer.Format("HousePopup_Tooltip_BreakUpButton_EffectRelation",
                                                                     LinkedCouple.Owner.Identity.FullName,
                                                                     LinkedCouple.Partner.Identity.FullName,
                                                                     relation != null ? Localizer.Get(relation.NameLocaKey) : string.Empty))
                             {
                                 ShouldDisplayTrait = relation != null,
                                 Traits = new[] { new RefTrait { Alignment = 1f, Direction = Direction.Top,  Trait = relation } }
                             });

            // Two icon slots: the first trait goes on top and the second on the bottom. The text
            // still lists every trait. Example: traits A, B, C give the text "A, B, C" with icons
            // for A and B only. With one trait, the second slot stays null.
            var refTraits = new RefTrait[2];
            if (!TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp.IsNullOrEmpty())
            {
                effectsString.Clear();
                for (var i = 0; i < TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp.Length; i++)
                {
                    var trait = TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp[i];
                    if (i > 0) effectsString.Append(",").AppendSpace();
                    effectsString.AppendLocalised(TownManager.Instance.DatingOwner.CoupleHistorySettings.TraitsToGiveNormalBreakUp[i].NameLocaKey);
                    if (i <= 1)
                        refTraits[i] = new RefTrait
                                       {
                                           Alignment = 0, Direction = i % 2 == 0 ? Direction.Top : Direction.Bottom, Trait = trait
                                       };
                }

                // The trait icons are shown only when at least one name was appended.
                tooltipDatas.Add(new EffectsTooltipData(Localizer.Format("HousePopup_Tooltip_BreakUpButton_EffectTraits", effectsString))
                                 {
                                     ShouldDisplayTrait = !string.IsNullOrEmpty(effectsString.ToString()), Traits = refTraits
                                 });
            }

            // The move-out line naming the partner is always the last entry.
            tooltipDatas.Add(new EffectsTooltipData(Localizer.Format("HousePopup_Tooltip_BreakUpButton_EffectMoveOut",
                                                                     LinkedCouple.Partner.Identity.FirstName)));

            return tooltipDatas.ToArray();
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get(
                "HousePopup_Tooltip_BreakUpButton_Description");
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("HousePopup_Tooltip_BreakUpButton_Title");
        }

        /// <summary>
        /// Public so that the couple events and ChangeCouple share one way to ask the tooltip to
        /// rebuild.
        /// </summary>
        public void TriggerRefreshTooltip()
        {
            OnRefreshTooltip();
        }

        protected override void Start()
        {
            base.Start();
            buttonTooltipDisplayer?.SetTooltipClient(this, true);
        }
    }
}
