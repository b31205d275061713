/*
 * Shows the castle popup's crown button tooltip for a candidate sovereign slot.
 * ChangePotentialSovereignSlot links the button to a slot and subscribes to that slot's villager
 * changes. Both a new link and a villager change fire OnRefreshTooltip so the tooltip can be
 * rebuilt. The tooltip getters format localized text with the linked slot's villager. When a
 * TownManager exists, they also add the trait given to the heir from the castle overthrow
 * settings. Start registers the component with its tooltip displayer, and OnDestroy removes the
 * slot subscription.
 */
namespace Kingdom.Run.Building.Castle.CastlePopup
{
    using System;
    using System.Text;
    using Framework;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using Kingdom.Application.Localisation;
    using Kingdom.Application.Localisation.TextFormatting;
    using Kingdom.Run.Building.Castle;
    using Kingdom.Run.Misc;
    using Kingdom.Run.Town;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.Slot;
    using Kingdom.Run.Villager.Trait;
    using TPLib;
    using TPLib.Localization;
    using TPLib.UI;
    using TPLib.UI.Tooltips;
    using TPLib.UI.Tooltips.TooltipClassInterface;
    using UnityEngine;

    public class CastlePopupCrownButton : MonoBehaviour, ITooltipTitleClient, ITooltipClient, ITooltipEffectsClient, IClientUtilsRemoteEvent, ITooltipEmphasisClient
    {
        /// <summary>
        /// Reused across calls to GetEffectsTooltipTexts and reset through NewOrClear before each
        /// build, so text from an earlier call is not carried over.
        /// </summary>
        private StringBuilder effectsString = new StringBuilder();

        [SerializeField]
        private TPGenericTooltipDisplayer buttonTooltipDisplayer;

        /// <summary>
        /// Starts with an empty handler, so TriggerRefreshTooltip can call Invoke without a null
        /// check even when no displayer has subscribed.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        public VillagerSlot LinkedPotentialSovereignSlot { get; private set; }
        
        public void ChangePotentialSovereignSlot(VillagerSlot newPotentialSovereignSlot)
        {
            // Returning on the same slot keeps CheckOnVillagerChanged from being added twice to
            // one slot's event.
            if (this.LinkedPotentialSovereignSlot == newPotentialSovereignSlot)
            {
                return;
            }

            // The old slot is unhooked first, so its later villager changes no longer refresh this
            // button.
            if (this.LinkedPotentialSovereignSlot != null)
            {
                this.LinkedPotentialSovereignSlot.OnVillagerChanged -= this.CheckOnVillagerChanged;
            }

            if (newPotentialSovereignSlot != null)
            {
                newPotentialSovereignSlot.OnVillagerChanged += this.CheckOnVillagerChanged;
            }

            this.LinkedPotentialSovereignSlot = newPotentialSovereignSlot;
            this.TriggerRefreshTooltip();
        }

        #region TextTooltipClient

        public bool CanDisplayTooltip()
        {
            // A tooltip needs both a linked slot and a villager currently seated in it.
            return this.LinkedPotentialSovereignSlot != null && this.LinkedPotentialSovereignSlot.Villager != null;
        }

        public Trait[] GetTraitsForTooltip()
        {
            var res = new System.Collections.Generic.List<Trait>();
            // Without a TownManager the result is an empty array; otherwise it holds exactly one
            // trait, the one given to the heir.
            if (TownManager.Exist())
            {
                res.Add(TownManager.Instance.BuildingOwner.Castle.CastleOverthrowSettings.TraitToGiveToHeir);
            }

            return res.ToArray();
        }

        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            if (this.LinkedPotentialSovereignSlot == null)
            {
                return null;
            }

            this.effectsString = this.effectsString.NewOrClear();
            _ = this.effectsString.AppendLocalised("CastlePopup_CrownButtonTooltip_Effects");

            // The seated villager is the text actor for formatting; an empty slot falls back to an
            // empty male actor, so formatting still gets an actor.
            var description = TPSingleton<TextFormattingManager>.Instance.Format(this.effectsString.ToString(), (ITextActor)this.LinkedPotentialSovereignSlot.Villager ?? new EmptyTextActor(TextGender.Male));
            EffectsTooltipData effectsTooltipData = new EffectsTooltipData(description)
            {
                Traits = TownManager.Exist() ? new RefTrait[] {TownManager.Instance.BuildingOwner.Castle.CastleOverthrowSettings.TraitToGiveToHeir.ToRefTrait()} : null,
                ShouldDisplayTrait = TownManager.Exist(),
            };

            return new[] {effectsTooltipData};
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("CastlePopup_CrownButtonTooltip_Title");
        }

        #endregion

        public void TriggerRefreshTooltip()
        {
            this.OnRefreshTooltip.Invoke();
        }

        public string GetEmphasisTooltipText()
        {
            // With no linked slot the emphasis is the empty string; otherwise it uses the same
            // villager-or-empty-actor fallback as the effects text.
            if (this.LinkedPotentialSovereignSlot == null)
            {
                return string.Empty;
            }

            return TPSingleton<TextFormattingManager>.Instance.Format(
                Localizer.Get("CastlePopup_CrownButtonTooltip_Emphasis"),
                (ITextActor)this.LinkedPotentialSovereignSlot.Villager ?? new EmptyTextActor(TextGender.Male));
        }

        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return default;
        }

        /// <summary>
        /// The new villager itself is not read; any change in the slot just rebuilds the tooltip.
        /// </summary>
        protected void CheckOnVillagerChanged(Kingdom.Run.Villager.Villager newVillager)
        {
            this.TriggerRefreshTooltip();
        }

        protected void OnDestroy()
        {
            if (this.LinkedPotentialSovereignSlot != null)
            {
                this.LinkedPotentialSovereignSlot.OnVillagerChanged -= this.CheckOnVillagerChanged;
            }
        }

        protected void Start()
        {
            // The null-conditional means no tooltip client is registered when no displayer is
            // assigned.
            this.buttonTooltipDisplayer?.SetTooltipClient(this);
        }
    }
}
