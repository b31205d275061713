/*
 * Backs the popup's sovereign slot. A villager dropped on it is not seated directly but handed to
 * the linked potential-sovereign slot, which applies its own eligibility checks. The slot also
 * shows and hides the crowning animation when asked. Its tooltip title is formatted against the
 * current villager. While a student is actively mentored in the castle slot, the tooltip also
 * shows the mentoring trait and its chance, found by scanning the town's mentor effects for the
 * first MentorTraitProductionEffectData. CastleSlot casts the bound VillagerSlot to
 * CastleOwnerSlot, and the tooltip methods dereference it, so the bound slot has to be of that
 * type.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Misc;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Trait;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
    public class CastlePopupOwnerSlot : CastlePopupWorkingPenaltySlot, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipTraitsClient, ITooltipEffectsClient
    {
        public event Action OnRefreshTooltip = () => { };
        [SerializeField]
        TPGenericTooltipDisplayer genericTooltipDisplayer;

        [SerializeField]
        CastlePopupPotentialSovereignSlot popupPotentialSovereignSlot;
        [SerializeField]
        CastlePopupCrowningAnimation castlePopupCrowningAnimation;

        public CastleOwnerSlot CastleSlot => VillagerSlot as CastleOwnerSlot;

        public CastlePopupPotentialSovereignSlot PopupPotentialSovereignSlot => popupPotentialSovereignSlot;

        /// <summary>
        /// Eligibility is decided entirely by the potential-sovereign slot, so dropping here or
        /// there follows the same rules.
        /// </summary>
        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            return popupPotentialSovereignSlot.CanDrop(droppedVillager);
        }

        /// <summary>
        /// Refuses, with a log line, when nothing is dropped or the throne is occupied. Otherwise
        /// the villager becomes the candidate in the potential-sovereign slot, not the sovereign.
        /// </summary>
        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            if (droppedVillager == null
                || UnlockableSlot.Villager != null)
            {
                TPSingleton<TownManager>.Instance.VillagerOwner.Log("We can't replace the villager in the castle.");
                return false;
            }

            if (!CanDrop(droppedVillager))
                return false;

            popupPotentialSovereignSlot.DropVillager(droppedVillager);

            return true;
        }

        public void LaunchCrowingAnimation()
        {
            castlePopupCrowningAnimation.Display();
        }

        public void CrowingAnimationFinished()
        {
            castlePopupCrowningAnimation.Hide();
        }

        #region ITooltip Display
        void Start()
        {
            genericTooltipDisplayer.SetTooltipClient(this);
        }

        /// <summary>
        /// Always shown, even for an empty slot, because the title falls back to an empty actor.
        /// </summary>
        public bool CanDisplayTooltip()
        {
            return true;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("CastlePopupSlot_SovereignTooltip_ Description");
        }

        /// <summary>
        /// Returns an entry only when a student is active and a trait effect is found; otherwise
        /// null. The text is a mentoring header, a line break, the trait title and the chance.
        /// </summary>
        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            if (CastleSlot.StudentSlotGroup.HasActiveStudent)
            {
                MentorTraitProductionEffectData effect = GetMentoringProductionEffectData();

                StringBuilder stringTemplate = new StringBuilder();
                if (effect != null)
                    stringTemplate.AppendLocalised("CastlePopupSlot_SovereignTooltip_MentoringEffects")
                        .AppendLine()
                        .AppendFormatLocalised("WorkerSlot_EffectTrait_Tooltip_Title", Localizer.Get(effect.Trait.NameLocaKey)).AppendSpace()
                        .AppendFormatLocalised("CastlePopupSlot_SovereignTooltip_MentoringEffectsChances", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, effect.Value.ToString("#0.##%")));
                else
                    return null;
                EffectsTooltipData[] tooltipTextsArray = new EffectsTooltipData[]
                {
                    new EffectsTooltipData(stringTemplate.ToString())
                    {
                        // The trait is displayed only when the effect carries one.
                        Traits = new RefTrait[] { effect.Trait.ToRefTrait() },
                        ShouldDisplayTrait = effect.Trait != null
                    }
                };
                return tooltipTextsArray;
            }
            return null;
        }

        public string GetTitleTooltipText()
        {
            ITextActor villager = VillagerSlot.Villager;
            if (villager == null)
                villager = new EmptyTextActor(TextGender.Male);
            return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Get("CastlePopupSlot_SovereignTooltip_ Title"), villager);
        }

        /// <summary>
        /// Holds at most one trait, taken from the mentoring effect; otherwise the array is empty.
        /// The active-student check happens inside GetMentoringProductionEffectData.
        /// </summary>
        public Trait[] GetTraitsForTooltip()
        {
            List<Trait> tooltipTraits = new List<Trait>();

            MentorTraitProductionEffectData effect = GetMentoringProductionEffectData();
            if (effect != null)
                tooltipTraits.Add(effect.Trait);

            return tooltipTraits.ToArray();
        }

        /// <summary>
        /// Returns null unless a student is active and mentor effects exist. It skips null entries
        /// and effects that are not IProductionEffectDataContainer, then returns the first
        /// MentorTraitProductionEffectData produced for this castle slot.
        /// </summary>
        protected MentorTraitProductionEffectData GetMentoringProductionEffectData()
        {
            if (CastleSlot.StudentSlotGroup.HasActiveStudent
                && TPSingleton<TownManager>.Instance.MentoringOwner.MentorEffects.Effects.Length > 0)
            {
                foreach (BuildingMentoringEffect buildingMentoringEffect in TPSingleton<TownManager>.Instance.MentoringOwner.MentorEffects.Effects)
                {
                    if (buildingMentoringEffect == null)
                        continue;
                    IProductionEffectDataContainer productionEffectDataContainer = buildingMentoringEffect as IProductionEffectDataContainer;
                    if (productionEffectDataContainer == null)
                        continue;
                    foreach (ProductionEffectData effect in productionEffectDataContainer.GetProductionEffectData(CastleSlot, CastleSlot?.Castle, CastleSlot.StudentSlotGroup.HasActiveStudent))
                    {
                        MentorTraitProductionEffectData traitProductionEffect = effect as MentorTraitProductionEffectData;
                        if (traitProductionEffect != null)
                            return traitProductionEffect;
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
