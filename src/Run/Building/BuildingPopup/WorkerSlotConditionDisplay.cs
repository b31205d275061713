/*
 * Shows one production condition of a worker slot: the resource icon, the amount needed and a
 * tooltip with the computation breakdown. The source is either a ResourceCostWithBonus or a
 * ResourceAmountWithBonus, and setting one clears the other. Refresh is subscribed to the source
 * resource's changes, the building need's reduction changes and the seated villager's primary
 * skill stat. Slot villager changes move the skill subscription to the new villager. The group
 * calls ChangeWorkerSlot, then ChangeResourceCost, then Refresh.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using Run.Building.BuildingProduction;
    using Resource;
    using Run.Town;
    using Stat;
    using System;
    using System.Collections.Generic;
    using Tooltip;
    using TPLib;
    using TPLib.UI.Tooltips;
    using UnityEngine;
    using UnityEngine.UI;
    using Villager;

    public class WorkerSlotConditionDisplay : MonoBehaviour, ITooltipValueClient, ITooltipComputationClient {
        [SerializeField] Image effetIcon;
        [SerializeField] DataSpriteDictionary resourceIcons;
        [SerializeField] TMPro.TextMeshProUGUI amountNeededText;
        [SerializeField] Color payableTextColor;
        [SerializeField] Color notPayableTextColor;
        [SerializeField] TPGenericTooltipDisplayer tooltipDisplayer;

        /// <summary>
        /// Remembers the villager whose skill stat is subscribed, so that subscription can be
        /// removed when the slot's villager changes.
        /// </summary>
        private Kingdom.Run.Villager.Villager villager;

        public WorkerSlot WorkerSlot { get; private set; }
        public ResourceCostWithBonus ResourceCostWithBonus { get; private set; }
        public ResourceAmountWithBonus ResourceAmountWithBonus { get; private set; }
        public event Action OnRefreshTooltip = () => { };

        // Public
        public void ChangeResourceCost(ResourceCostWithBonus newResourceCost) {
            // Same-source calls return early to avoid double-subscribing the resource event.
            if (newResourceCost == ResourceCostWithBonus) {
                return;
            }

            if (ResourceCostWithBonus != null) {
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(ResourceCostWithBonus.BaseResource.Resource.Id).OnResourceChanged -= Refresh;
            }
            if (newResourceCost != null) {
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(newResourceCost.BaseResource.Resource.Id).OnResourceChanged += Refresh;
            }

            ResourceCostWithBonus = newResourceCost;
            // Clearing the other source keeps a single active source, although Refresh and the
            // total value would prefer the cost anyway.
            ResourceAmountWithBonus = null;
        }
        public void ChangeResourceAmountWithBonus(ResourceAmountWithBonus newResourceAmountWithBonus) {
            if (newResourceAmountWithBonus == ResourceAmountWithBonus) {
                return;
            }

            if (ResourceAmountWithBonus != null) {
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(ResourceAmountWithBonus.BaseResource.Resource.Id).OnResourceChanged -= Refresh;
            }
            if (newResourceAmountWithBonus != null) {
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(newResourceAmountWithBonus.BaseResource.Resource.Id).OnResourceChanged += Refresh;
            }

            ResourceAmountWithBonus = newResourceAmountWithBonus;
            // Mirror of ChangeResourceCost, subscribing to the amount variant's resource instead.
            ResourceCostWithBonus = null;
        }

        public void ChangeWorkerSlot(WorkerSlot newWorkerSlot) {
            if (newWorkerSlot == WorkerSlot) {
                return;
            }

            // The outgoing slot's need and villager events are detached before the new slot is
            // wired up.
            if (WorkerSlot != null) {
                WorkerSlot.Building.BuildingUpgrades.Need.OnReduceNeedChanged -= Refresh;
                WorkerSlot.OnVillagerChanged -= OnVillagerChanged;
            }
            if (newWorkerSlot != null) {
                newWorkerSlot.Building.BuildingUpgrades.Need.OnReduceNeedChanged += Refresh;
                newWorkerSlot.OnVillagerChanged += OnVillagerChanged;
            }

            WorkerSlot = newWorkerSlot;
        }

        public void Refresh() {
            // Without a source or a slot there is nothing to draw, and the previous icon and text
            // stay as they were.
            if ((ResourceCostWithBonus == null && ResourceAmountWithBonus == null) || WorkerSlot == null) {
                return;
            }

            // The cost's resource id is preferred, falling back to the amount variant's id.
            var rescId = ResourceCostWithBonus?.BaseResource.Resource.Id ?? ResourceAmountWithBonus?.BaseResource.Resource.Id;
            Resource resc = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(rescId);
            if (resc == null) {
                return;
            }

            effetIcon.sprite = resourceIcons.GetSpriteById(rescId);
            // Illegal buildings show the negated final amount, for example 5 becomes "-5", with no
            // affordability check and no colour change.
            if(WorkerSlot.Building is IllegalBuilding) {
                int amount = ResourceCostWithBonus?.GetFinalAmount(WorkerSlot) ?? ResourceAmountWithBonus?.GetFinalAmount(WorkerSlot) ?? 0;
                amountNeededText.text = -amount + "";
            } else {
                int amount = ResourceCostWithBonus?.GetFinalAmount(WorkerSlot) ?? ResourceAmountWithBonus?.GetFinalAmount(WorkerSlot) ?? 0;
                // The shown numerator is capped at the need: holding 8 of a needed 5 shows "5/5"
                // in the payable colour, while holding 3 shows "3/5" in the not-payable colour.
                bool payable = resc.CurrentValue >= amount;
                int crtAmountText = payable ? amount : resc.CurrentValue;
                amountNeededText.text = $"{crtAmountText}/{amount}";
                amountNeededText.color = payable ? payableTextColor : notPayableTextColor;
            }
        }

        /// <summary>
        /// Ignores a repeated villager or events arriving with no slot. Otherwise it swaps the
        /// skill stat subscription, so the new villager's primary skill changes refresh the amount.
        /// </summary>
        private void OnVillagerChanged(Villager newVillager) {
            if (newVillager == villager || WorkerSlot == null) {
                return;
            }

            if (villager != null) {
                villager.StatsOwner.GetStatById(WorkerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged -= Refresh;
            }
            if (newVillager != null) {
                newVillager.StatsOwner.GetStatById(WorkerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged += Refresh;
            }

            villager = newVillager;
        }

        // Tooltip methods
        void Start() {
            // Unlike the other tooltip clients there is no null check, so the displayer must be
            // assigned.
            tooltipDisplayer.SetTooltipClient(this);
        }

        public bool CanDisplayTooltip() {
            // The tooltip is available whenever either source is set, even before a worker slot is
            // attached.
            return ResourceCostWithBonus != null || ResourceAmountWithBonus != null;
        }

        /// <summary>
        /// Returns null with no source, but an empty array when no interpreters are configured.
        /// </summary>
        public ImportanceString[] GetComputationDetailsTooltipTexts() {
            List<ImportanceString> result = new List<ImportanceString>();

            if (ResourceCostWithBonus == null && ResourceAmountWithBonus == null ) {
                return null;
            }

            Stat skill = null;
            // The base amount comes from whichever source is set, preferring the cost.
            var baseAmount = ResourceCostWithBonus?.BaseResource.Amount ?? ResourceAmountWithBonus?.BaseResource.Amount ?? 0;
            if(ResourceCostWithBonus == null) {
                // GetSkill is asked on the active source to supply the skill passed to the
                // interpreters.
                ResourceAmountWithBonus.GetSkill(WorkerSlot, out skill);
            }
            else {
                ResourceCostWithBonus.GetSkill(WorkerSlot, out skill);
            }
            // Unlike Refresh, the resource id here prefers the amount variant.
            var resourceId = ResourceAmountWithBonus?.BaseResource.Resource.Id ?? ResourceCostWithBonus.BaseResource.Resource.Id;
            // Only the amount variant carries a skill bonus range; a cost uses a zero vector.
            var vector2 = ResourceAmountWithBonus?.SkillBonusRange??Vector2.zero;

            // Lines count as applicable when the building has no conditions or the conditions pass
            // the TryApplyConditions check with false.
            bool canBeApplied = !WorkerSlot.Building.BuildingEffects.HasConditions || WorkerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.TryApplyConditions(WorkerSlot, false);
         
            Run.Building.BuildingPopup.Tooltip.TooltipComputationLineInterpreter[] lineInterpreters = null;
            if (ResourceCostWithBonus != null) {
                lineInterpreters = ResourceCostWithBonus.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters;
            } else if(ResourceAmountWithBonus != null) {
                lineInterpreters = ResourceAmountWithBonus.TooltipComputationLinesInterpreter?.TooltipComputationLineInterpreters;
            }

            if(lineInterpreters != null) {
                foreach(var lineInterpreter in lineInterpreters) {
                    // Interpreters returning null are skipped, so the breakdown may be shorter
                    // than the interpreter list.
                    ImportanceString interpretation = lineInterpreter.Interpret(
                      WorkerSlot,
                      vector2,
                      baseAmount,
                      canBeApplied,
                      skill,
                      resourceId
                  );

                    if(interpretation != null) {
                        result.Add(interpretation);
                    }
                }
            }
            

            return result.ToArray();
        }

        public string GetTotalValueTooltipText() {
            // With neither source set the value is 0 and the resource id is empty, formatted with
            // a "-" prefix and the resource icon.
            int value = ResourceCostWithBonus?.GetFinalAmount(WorkerSlot) ?? ResourceAmountWithBonus?.GetFinalAmount(WorkerSlot) ?? 0;
            var resourceId = ResourceCostWithBonus?.BaseResource.Resource.Id ?? ResourceAmountWithBonus?.BaseResource.Resource.Id ?? string.Empty;
            return Kingdom.Application.Generic.TextUtils.FormatIconNumber(value, "-", resourceId);
        }

        public string GetTitleTooltipText() {
            return TPLib.Localization.Localizer.Get("WorkerSlot_ConditionTooltip_Title");
        }
    }
}
