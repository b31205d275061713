/*
 * Shows one produced resource of a worker slot as an icon with an "x" amount, and serves as the
 * tooltip client for that amount. The resource and the slot are set separately. ChangeWorkerSlot
 * subscribes AdaptResourceValue to the building's production entries at indices 0 and 1 and
 * AddVillagerEvent to the slot's villager changes. AddVillagerEvent keeps AdaptResourceValue
 * subscribed to the current villager's primary-skill stat. Each of these recomputes the amount
 * text and raises OnRefreshTooltip so the tooltip can redraw, while the tooltip methods build the
 * title, total and computation lines from ResourceAmountWithBonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

using TMPro;

using TPLib.UI.Tooltips.TooltipClassInterface;
using Sirenix.Utilities;
using Kingdom.Run.Villager;
using Kingdom.Run.Building.Building_Production;
using Kingdom.Run.Stat;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingIllegal;
using Kingdom.Application.Generic;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class WorkerSlotResourceEffectDisplay : MonoBehaviour, ITooltipTitleClient, ITooltipValueClient, ITooltipComputationClient
    {
        /// <summary>
        /// Starts with an empty handler, so raising it before anyone subscribes does nothing.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };
        public WorkerSlot WorkerSlot { get; private set; }
        public ResourceAmountWithBonus ResourceAmountWithBonus { get; private set; }
        [SerializeField] private Image effetIcon;
        [SerializeField] private DataSpriteDictionary resourceIcons;
        [SerializeField] private TextMeshProUGUI amountProduceText;
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;
        /// <summary>
        /// Villager whose stat event is currently subscribed; kept apart from WorkerSlot.Villager
        /// so the previous one can still be unhooked.
        /// </summary>
        private Villager.Villager villager;

        /// <summary>
        /// Only stores the new amount; Refresh must be called to update the icon and text.
        /// </summary>
        public void ChangeResourceAmount(ResourceAmountWithBonus newResourceAmount)
        {
            if (newResourceAmount == ResourceAmountWithBonus) return;
            ResourceAmountWithBonus = newResourceAmount;
        }

        public void ChangeWorkerSlot(WorkerSlot newWorkerSlot)
        {
            if (newWorkerSlot == WorkerSlot) return;
            if (WorkerSlot != null)
            {
                // Unsubscribes from the same two production entries, at indices 0 and 1, that the
                // new slot is subscribed to below.
                WorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).OnBoostProductionChanged -= AdaptResourceValue;
                WorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).OnBoostProductionChanged -= AdaptResourceValue;
                WorkerSlot.OnVillagerChanged -= AddVillagerEvent;
            }
            if (newWorkerSlot != null)
            {
                newWorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).OnBoostProductionChanged += AdaptResourceValue;
                newWorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).OnBoostProductionChanged += AdaptResourceValue;
                newWorkerSlot.OnVillagerChanged += AddVillagerEvent;
            }
            // Unhooks the stored villager from the old slot's primary skill before WorkerSlot is
            // reassigned, then hooks the new villager to the new slot's primary skill.
            AddVillagerEvent(null);
            WorkerSlot = newWorkerSlot;
            AddVillagerEvent(newWorkerSlot?.Villager);
            // Recomputes right away so the text matches the new slot without waiting for an event.
            AdaptResourceValue();
        }

        public void Refresh()
        {
            if (ResourceAmountWithBonus == null) return;

            effetIcon.sprite = resourceIcons.GetSpriteById(ResourceAmountWithBonus.BaseResource.Resource.Id);
            AdaptResourceValue();
        }

        private void AdaptResourceValue()
        {
            if (ResourceAmountWithBonus == null || WorkerSlot == null) return;

            int amount = ResourceAmountWithBonus.GetFinalAmount(WorkerSlot);
            // While production is not unlocked, only the building's first produced resource keeps
            // its amount; a building producing wood then stone shows x0 on the stone display until
            // the unlock.
            if (!WorkerSlot.Building.BuildingUpgrades.UnlockProduction.UnlockProductionState)
            {
                if (WorkerSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce[0].BaseResource.Resource.Id != ResourceAmountWithBonus.BaseResource.Resource.Id)
                    amount = 0;
            }
            amountProduceText.text = string.Format("x{0}", amount);

            OnRefreshTooltip?.Invoke();
        }

        private void AddVillagerEvent(Villager.Villager newVillager)
        {
            // The same villager needs no rewiring; this also makes the AddVillagerEvent(null) call
            // in ChangeWorkerSlot do nothing when no villager is stored.
            if (newVillager == villager) return;
            // The stat is picked by the building's primary skill id, so a slot is needed; without
            // one only the stored villager changes.
            if (WorkerSlot != null)
            {
                if (villager != null)
                {
                    villager.StatsOwner.GetStatById(WorkerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged -= AdaptResourceValue;
                }
                if (newVillager != null)
                {
                    newVillager.StatsOwner.GetStatById(WorkerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged += AdaptResourceValue;
                }
            }
            villager = newVillager;
            OnRefreshTooltip?.Invoke();
        }

        private void OnDestroy()
        {
            if (WorkerSlot != null)
            {
                WorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).OnBoostProductionChanged -= AdaptResourceValue;
                WorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).OnBoostProductionChanged -= AdaptResourceValue;
                WorkerSlot.OnVillagerChanged -= AddVillagerEvent;
                if (villager != null)
                {
                    villager.StatsOwner.GetStatById(WorkerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged -= AdaptResourceValue;
                }
            }
        }

        private void Start()
        {
            // Registers this component as the tooltip displayer's client.
            tooltipDisplayer.SetTooltipClient(this, true);
        }

        public bool CanDisplayTooltip()
        {
            // No tooltip for slots that are empty, locked or illegal.
            return WorkerSlot != null && WorkerSlot.Villager != null && !(WorkerSlot is BuildingIllegalSlot) && !WorkerSlot.IsLocked;
        }

        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            List<ImportanceString> tooltipLines = new List<ImportanceString>();
            // Returns null, not an empty array, when there is no amount or no villager.
            if (ResourceAmountWithBonus == null || WorkerSlot.Villager == null) return null;

            string resourceId = ResourceAmountWithBonus.BaseResource.Resource.Id;
            int baseAmount = ResourceAmountWithBonus.GetBase();
            Stat.Stat skill;
            ResourceAmountWithBonus.GetSkill(WorkerSlot, out skill);
            // Conditions count as met when the building has none; otherwise TryApplyConditions is
            // called with false as its second argument.
            bool conditions = !WorkerSlot.Building.BuildingEffects.HasConditions || WorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.TryApplyConditions(WorkerSlot, false);

            foreach (var line in ResourceAmountWithBonus.TooltipComputationLinesInterpreter.TooltipComputationLineInterpreters)
            {
                var addedTooltipLine = line.Interpret(WorkerSlot, ResourceAmountWithBonus.SkillBonusRange, baseAmount, conditions, skill, resourceId);

                // Interpreters that return null add no line.
                if (addedTooltipLine != null)
                {
                    tooltipLines.Add(addedTooltipLine);
                }
            }

            return tooltipLines.ToArray();
        }

        public string GetTotalValueTooltipText()
        {
            var value = ResourceAmountWithBonus.GetFinalAmount(WorkerSlot);
            var resourceId = ResourceAmountWithBonus.BaseResource.Resource.Id;
            // Final amount formatted with a "+" sign and the resource's icon.
            return TextUtils.FormatIconNumber(value, "+" , resourceId);
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Format("WorkerSlotEffect_ProductionTooltip_Title", Localizer.Get(ResourceAmountWithBonus.BaseResource.Resource.NameLocaKey));
        }
    }
}
