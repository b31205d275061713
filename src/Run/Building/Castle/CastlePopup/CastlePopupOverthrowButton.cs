/*
 * Runs the button that overthrows the castle's sovereign and supplies its tooltip. On Start it
 * registers itself as the tooltip client, takes its cost from the castle's overthrow settings and
 * links itself to the castle's sovereign and heir slots. A villager change in either linked slot
 * raises OnRefreshTooltip so the tooltip is rebuilt. The tooltip text names the trait the heir
 * will receive and is formatted against the heir (effects) or the sovereign (emphasis), with an
 * empty male text actor standing in when the slot is vacant. A click acts only when a sovereign
 * exists and the cost is payable: it overthrows, pays, and reports the spent amount as a negative
 * change through OnResourceChanged.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Misc;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Trait;
using System;
using System.Collections.Generic;
using System.Text;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
    public class CastlePopupOverthrowButton : ButtonCostDisplay, ITooltipTitleClient, ITooltipClient, ITooltipDescriptionClient, ITooltipEffectsClient, ITooltipTraitsClient, IClientUtilsRemoteEvent, ITooltipEmphasisClient, IChangeResourceDisplay
    {
        /// <summary>
        /// Buffer for the effects text, reset through NewOrClear at the start of each
        /// GetEffectsTooltipTexts call.
        /// </summary>
        StringBuilder effectsString = new StringBuilder();
        /// <summary>
        /// Raised by OnOverthrowButtonClick with the paid cost as a negative amount.
        /// </summary>
        public event Action<ResourceAmount[]> OnResourceChanged;
        [SerializeField]
        TPGenericTooltipDisplayer buttonTooltipDisplayer;
        public VillagerSlot LinkedHeirSlot { get; private set; }
        public VillagerSlot LinkedSovereignSlot { get; private set; }
        /// <summary>
        /// Starts with an empty handler, so TriggerRefreshTooltip can invoke it without a null
        /// check.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        /// <summary>
        /// Moves the OnVillagerChanged subscription from the old slot to the new one. Passing the
        /// current slot returns early, so the handler is never added twice to the same slot.
        /// </summary>
        public void ChangeSovereignSlot(VillagerSlot newSovereignSlot)
        {
            if (LinkedSovereignSlot == newSovereignSlot)
                return;
            if (LinkedSovereignSlot != null)
                LinkedSovereignSlot.OnVillagerChanged -= CheckOnVillagerChanged;
            if (newSovereignSlot != null)
                newSovereignSlot.OnVillagerChanged += CheckOnVillagerChanged;

            LinkedSovereignSlot = newSovereignSlot;
            TriggerRefreshTooltip();
        }

        /// <summary>
        /// Same swap as ChangeSovereignSlot, applied to the heir slot; either change ends with a
        /// tooltip refresh.
        /// </summary>
        public void ChangeHeirSlot(VillagerSlot newHeirSlot)
        {
            if (LinkedHeirSlot == newHeirSlot)
                return;
            if (LinkedHeirSlot != null)
                LinkedHeirSlot.OnVillagerChanged -= CheckOnVillagerChanged;
            if (newHeirSlot != null)
                newHeirSlot.OnVillagerChanged += CheckOnVillagerChanged;

            LinkedHeirSlot = newHeirSlot;
            TriggerRefreshTooltip();
        }

        /// <summary>
        /// The tooltip appears only after a sovereign slot has been linked, which Start does.
        /// </summary>
        public bool CanDisplayTooltip()
        {
            return LinkedSovereignSlot != null;
        }

        /// <summary>
        /// Holds at most one trait, the one given to the heir; the array is empty when no
        /// TownManager exists.
        /// </summary>
        public Trait[] GetTraitsForTooltip()
        {
            List<Trait> traits = new List<Trait>();

            if (TPSingleton<TownManager>.Exist())
                traits.Add(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleOverthrowSettings.TraitToGiveToHeir);

            return traits.ToArray();
        }

        /// <summary>
        /// Builds a single effects entry naming the heir's trait, formatted against the heir.
        /// Returns null when there is no TownManager or no linked sovereign slot.
        /// </summary>
        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            if (!TPSingleton<TownManager>.Exist()
                || LinkedSovereignSlot == null)
                return null;

            effectsString = effectsString.NewOrClear();
            effectsString.AppendFormatLocalised("CastlePopupOverthrow_OverthrowButtonTooltip_Effects", Localizer.Get(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleOverthrowSettings.TraitToGiveToHeir.NameLocaKey));
            ITextActor textActor = LinkedHeirSlot.Villager;
            // A vacant heir slot still produces formatted text, using a male empty actor.
            if (textActor == null)
                textActor = new EmptyTextActor(TextGender.Male);

            EffectsTooltipData heirEffectInformation = new EffectsTooltipData(TPSingleton<TextFormattingManager>.Instance.Format(effectsString.ToString(), textActor))
            {
                Traits = TPSingleton<TownManager>.Exist() ? new RefTrait[]
                {
                TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleOverthrowSettings.TraitToGiveToHeir.ToRefTrait()
                } : null,
                ShouldDisplayTrait = TPSingleton<TownManager>.Exist()
            };

            return new EffectsTooltipData[]
            {
                    heirEffectInformation
            };
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("CastlePopupOverthrow_OverthrowButtonTooltip_Description");
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("CastlePopupOverthrow_OverthrowButtonTooltip_Title");
        }

        /// <summary>
        /// The order is overthrow, then read the cost, then pay, then report. For example, a cost
        /// of 50 of some resource ends with OnResourceChanged receiving that resource with -50.
        /// </summary>
        public void OnOverthrowButtonClick()
        {
            Castle castle = TPSingleton<TownManager>.Instance.BuildingOwner.Castle;
            if (!castle.HasSovereign()
                || !ResourceCost.IsPayable())
                return;

            castle.OverthrowSovereign();
            // Read before Pay, so the reported change does not depend on whatever Pay does to the
            // cost.
            int amount = ResourceCost.Amount;
            ResourceCost.Pay();
            OnResourceChanged(new ResourceAmount[]
            {
                    new ResourceAmount(ResourceCost.Resource, -amount)
            });
        }

        public void TriggerRefreshTooltip()
        {
            OnRefreshTooltip();
        }

        public string GetEmphasisTooltipText()
        {
            // With no linked sovereign the emphasis line is empty.
            if (LinkedSovereignSlot == null)
                return string.Empty;

            ITextActor textActor = LinkedSovereignSlot.Villager;
            if (textActor == null)
                textActor = new EmptyTextActor(TextGender.Male);

            return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Get("CastlePopupOverthrow_OverthrowButtonTooltip_Emphasis"), textActor);
        }

        /// <summary>
        /// The emphasis section has no icon.
        /// </summary>
        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return null;
        }

        protected void CheckOnVillagerChanged(Villager.Villager newVillager)
        {
            TriggerRefreshTooltip();
        }

        /// <summary>
        /// Detaches from both slots so they stop calling back into a destroyed button.
        /// </summary>
        protected void OnDestroy()
        {
            if (LinkedHeirSlot != null)
                LinkedHeirSlot.OnVillagerChanged -= CheckOnVillagerChanged;
            if (LinkedSovereignSlot != null)
                LinkedSovereignSlot.OnVillagerChanged -= CheckOnVillagerChanged;
        }

        /// <summary>
        /// base.Start runs first. The cost is then set, and the two slot changes subscribe to
        /// villager changes and refresh the tooltip before the final Refresh.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            buttonTooltipDisplayer?.SetTooltipClient(this);

            Castle castle = TPSingleton<TownManager>.Instance.BuildingOwner.Castle;
            ChangeCost(castle.CastleOverthrowSettings.OverthrowCost);
            ChangeSovereignSlot(castle.SovereignSlot);
            ChangeHeirSlot(castle.HeirSlot);
            Refresh();
        }
    }
}
