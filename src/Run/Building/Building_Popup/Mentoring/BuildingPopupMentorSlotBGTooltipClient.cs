/*
 * Tooltip client for a mentor slot background. SetMentorSlot stores the slot and rebuilds the
 * trait list from the town's mentor effects, keeping only the effects that add a trait based on
 * student count. The traits and effects getters read that list, so they stay empty until
 * SetMentorSlot has run. The emphasis text appears only while the slot has no villager.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Misc;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.Building_Popup.Mentoring
{
    public class BuildingPopupMentorSlotBGTooltipClient : MonoBehaviour, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipEffectsClient, ITooltipEmphasisClient, ITooltipTraitsClient
    {
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        /// <summary>
        /// Filled only by SetMentorSlot and cleared on each call, so switching slots does not pile
        /// up traits.
        /// </summary>
        private List<Trait> traits = new List<Trait>();

        public BuildingSlot MentorSlot { get; set; }

        public void SetMentorSlot(BuildingSlot mentorSlot)
        {
            MentorSlot = mentorSlot;
            
            traits.Clear();

            var mentoringOwner = TPSingleton<TownManager>.Instance.MentoringOwner;
            foreach (BuildingMentoringEffect mentoringEffect in mentoringOwner.MentorEffects.Effects)
            {
                // Effects of any other type fail the as-cast and are skipped.
                AddTraitFromStudentsNbEffect effect = mentoringEffect as AddTraitFromStudentsNbEffect;

                if (effect != null)
                {
                    traits.Add(effect.TraitToAdd);
                }
            }
        }
        
        public bool CanDisplayTooltip()
        {
            return true;
        }

        public Trait[] GetTraitsForTooltip()
        {
            return traits.ToArray();
        }

        /// <summary>
        /// Builds one effects entry for each collected trait, with the trait's localized name
        /// formatted into the add-trait text and the trait attached as a reference.
        /// </summary>
        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            List<EffectsTooltipData> effectsTooltipDatas = new List<EffectsTooltipData>();

            foreach (Trait trait in traits)
            {
                EffectsTooltipData effectsTooltipData = new EffectsTooltipData(
                    Localizer.Format("MentorSlot_MainTooltip_Effects_AddTrait",
                        Localizer.Get(trait.NameLocaKey)))
                {
                    ShouldDisplayTrait = (trait != null),
                    Traits = new[]
                    {
                        trait.ToRefTrait()
                    }
                };
                
                effectsTooltipDatas.Add(effectsTooltipData);
            }
            
            return effectsTooltipDatas.ToArray();
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("MentorSlot_MainTooltip_Description").ToCanDisplayTrait();
        }
        
        public string GetTitleTooltipText()
        {
            return Localizer.Get("MentorSlot_MainTooltip_Title");
        }

        public string GetEmphasisTooltipText()
        {
            // Returning null while the slot is occupied leaves out the emphasis; a slot that is
            // not set counts as empty.
            if (MentorSlot?.Villager != null)
            {
                return null;
            }
            
            return Localizer.Get("MentorSlot_MainTooltip_Emphasis");
        }

        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return null;
        }

        private void Start()
        {
            tooltipDisplayer?.SetTooltipClient(this, true);
        }

        /// <summary>
        /// Starts with a no-op handler, so invoking it needs no null check.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };
    }
}
