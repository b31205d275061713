/*
 * Adds a formula-computed amount to one configured stat of the worker in the slot. Init
 * initializes the formula. TriggerEffect then feeds the expression with the villager's stats and
 * the slot data before reading its value. The effect gives no tooltip computation line, and its
 * enable, refresh, remove and save hooks do nothing.
 */
using System;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Stat;
using Framework.Save;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class IncreaseStatEffect : BuildingProductionEffect, ISerializable
    {
        #region CONSTANTS
        public static class Constants
        {
            public const string Id = "IncreaseStat";
        }
        #endregion

        #region SERIALIZE FIELDS
        [SerializeField]
        private Stat.Stat statIncreased;
        [SerializeField]
        private Application.Formula.Formula amount;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// The description uses the stat's stylized name and the formula text itself, not a
        /// computed value.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, statIncreased.StylizedSmallLocalizedName, amount.FormulaString);
        public override string Id => Constants.Id;
        #endregion

        #region METHODS
        public override bool CanTriggerEffect()
        {
            return true;
        }
        public override void EnableEffect()
        {
        }
        public override ImportanceString[] GetTooltipComputationLocaLine(WorkerSlot workerSlot)
        {
            // No computation line is provided for tooltips.
            return null;
        }
        public override void Init()
        {
            amount.Init();
        }
        public override void RefreshEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
        }
        public override void RemoveEffect(WorkerSlot oldWorkerSlot)
        {
        }
        public override void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // Skipped when the slot has no villager or production conditions failed.
            if (workerSlot.Villager == null || !conditionsHaveBeenMet)
                return;
            // These two calls feed the expression before Value is read. The double result is cast
            // to float.
            FormulaManager.FindStats(amount.Expression, workerSlot.Villager.StatsOwner);
            FormulaManager.FindBuildingDatas(amount.Expression, workerSlot);
            workerSlot.Villager.StatsOwner.IncreaseStat(statIncreased.Id, (float)amount.Expression.Value);
        }
        public override void Deserialize(ISerializedData serializedData)
        {
        }
        public override ISerializedData Serialize()
        {
            return null;
        }
        #endregion
    }
}
