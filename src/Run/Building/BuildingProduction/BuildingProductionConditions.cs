/*
 * Holds a building production's list of conditions and checks them against a worker slot. It
 * applies them only once every one of them passes. Init must run first so that each condition gets
 * a back-reference to this group. TryApplyConditions works in two passes, checking all conditions
 * and then applying all, while CanProduce runs only the check. Two trigger methods let code that
 * holds this object raise the instance change event and the static resource-used event.
 */
using System;
using FMODUnity;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class BuildingProductionConditions
    {
        /// <summary>
        /// SerializeReference lets the array hold different condition subclasses; a null or empty
        /// array means every check passes.
        /// </summary>
        [SerializeField, SerializeReference] BuildingProductionCondition[] conditions;

        public BuildingProductionEffects BuildingProductionEffects { get; set; }



        /// <summary>
        /// Starts as an empty delegate, so invoking it never needs a null check.
        /// </summary>
        public event Action OnCanProduceChanged = () => { };

        /// <summary>
        /// Static, so a listener hears resource use from every instance; the empty default also
        /// avoids null checks.
        /// </summary>
        public static event Action<WorkerSlot, ResourceAmount[]> OnResourceUsed = (_, _) => { };



        public BuildingProductionCondition[] Conditions => conditions;
        public bool HasConditions => conditions != null && conditions.Length > 0;



        /// <summary>
        /// With applyConditions false this only checks and logs, without applying. With no
        /// conditions it returns true at once.
        /// </summary>
        public bool TryApplyConditions(WorkerSlot workerSlot, bool applyConditions = true)
        {
            TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} is trying to apply the conditions in {workerSlot.Building.Id}...");

            if (conditions == null || conditions.Length == 0)
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} succeed to apply the conditions in {workerSlot.Building.Id} because there are no conditions to apply.");
                return true;
            }

            for (int i = 0; i < conditions.Length; i++)
            {
                // Stops at the first unmet condition, so later ones are not checked.
                if (!conditions[i].IsConditionMet(workerSlot))
                {
                    TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} failed to apply the conditions in {workerSlot.Building.Id} because the condition {conditions[i].GetType().Name} is not met.");
                    return false;
                }
            }

            // Conditions are applied only after all of them passed, so none is applied when
            // another one fails.
            if (applyConditions)
            {
                for (int i = 0; i < conditions.Length; i++)
                {
                    conditions[i].ApplyCondition(workerSlot);
                }
            }

            TPSingleton<TownManager>.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} succeed to apply the conditions in {workerSlot.Building.Id}.");
            return true;
        }

        /// <summary>
        /// Same test as the first pass of TryApplyConditions, without logging or applying:
        /// Array.Find returns the first unmet condition, and null means all are met.
        /// </summary>
        public bool CanProduce(WorkerSlot workerSlot)
        {
            return this.conditions == null || this.conditions.Length == 0 || 
                Array.Find(this.conditions, 
                    condition => !condition.IsConditionMet(workerSlot)) == null;
        }

        /// <summary>
        /// Joins each condition's localized text with newlines, e.g. "A" and "B" give "A\nB"; no
        /// conditions give an empty string.
        /// </summary>
        public string GetDescriptionLoca()
        {
            if (conditions == null || conditions.Length == 0)
                return string.Empty;

            string description = string.Empty;

            for (int i = 0; i < conditions.Length; i++)
                description += (i > 0 ? "\n" : string.Empty) + conditions[i].LocalizedDesc;

            return description;
        }

        /// <summary>
        /// Sets the back-reference before each condition's own Init runs; a null array is skipped.
        /// </summary>
        public void Init()
        {
            if (conditions == null)
                return;

            for (int i = 0; i < conditions.Length; i++)
            {
                conditions[i].BuildingProductionConditions = this;
                conditions[i].Init();
            }
        }

        /// <summary>
        /// Forwards the refresh to every condition, in array order.
        /// </summary>
        public void RefreshConditions(WorkerSlot workerSlot)
        {
            if (conditions == null || conditions.Length == 0)
                return;

            for (int i = 0; i < conditions.Length; i++)
            {
                conditions[i].RefreshCondition(workerSlot);
            }
        }

        public void TriggerOnCanProduceChanged()
        {
            OnCanProduceChanged();
        }

        public void TriggerOnResourceUsed(WorkerSlot workerSlot, ResourceAmount[] resourceAmounts)
        {
            OnResourceUsed(workerSlot, resourceAmounts);
        }
    }
}
