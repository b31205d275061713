/*
 * Raises the worker's building primary skill by an amount computed from a formula. Before the
 * formula's Value is read, FindStats and FindBuildingDatas are called on the expression with the
 * villager's stats and the slot. GetPrimaryValue and TriggerEffect both repeat that step. The
 * tooltip line shows the same value as a signed percentage. Init initializes the formula before
 * any of this runs. Enabling, refreshing, removing and saving do nothing.
 */
using System;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Stat;
using Framework.Save;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class IncreaseSkillsEffect : BuildingProductionEffect, ISerializable
    {
        #region CONSTANTS
        public static class Constants
        {
            public const string Id = "IncreaseSkills";
        }
        #endregion

        #region SERIALIZE FIELDS
        [SerializeField]
        private Application.Formula.Formula primarySkillAmount;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// The description is formatted with the localized name of the building's primary skill.
        /// That skill is reached through the owning production effects, then the building, then its
        /// profile.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, this.BuildingProductionEffects.BuildingEffects.Building.BuildingProfile.BuildingPrimarySkill.StylizedSmallLocalizedName);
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
            // The skill is read from the slot's building here, while TriggerEffect reads it
            // through the villager's building slot.
            Stat.Stat skill = workerSlot.Building.BuildingProfile.BuildingPrimarySkill;

            float value = GetPrimaryValue(workerSlot);
            System.Text.StringBuilder formatBuilder = new System.Text.StringBuilder();
            formatBuilder.Append(skill.StylizedSmallLocalizedName).Append(" : ");;
            // A '+' is added only for positive values; negatives keep their own sign and zero
            // shows bare. Example: 2.5 shows "+2.5" and -1 shows "-1". The format keeps at most
            // three decimals, so 0.12345 shows as "0.123".
            formatBuilder.AppendFormat("<style=\"Number\">{0}{1}</style>", value <= 0 ? string.Empty : "+", value.ToString("0.###"));
            formatBuilder.Append("%");
            // The single line is wrapped with importance 1.
            return new []{formatBuilder.ToImportanceString(1)};
        }
        public float GetPrimaryValue(WorkerSlot workerSlot)
        {
            // Both lookups must come before Value is read; Value is a double and is cast to float.
            FormulaManager.FindStats(primarySkillAmount.Expression, workerSlot.Villager.StatsOwner);
            FormulaManager.FindBuildingDatas(primarySkillAmount.Expression, workerSlot);
            return (float)primarySkillAmount.Expression.Value;
        }
        public override void Init()
        {
            primarySkillAmount.Init();
        }
        public override void RefreshEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
        }
        public override void RemoveEffect(WorkerSlot oldWorkerSlot)
        {
        }
        public override void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // An empty slot or unmet conditions leave the stats untouched.
            if (workerSlot.Villager == null || !conditionsHaveBeenMet)
                return;
            
            FormulaManager.FindStats(primarySkillAmount.Expression, workerSlot.Villager.StatsOwner);
            FormulaManager.FindBuildingDatas(primarySkillAmount.Expression, workerSlot);
            // Repeats the computation in GetPrimaryValue inline, then raises the stat whose Id is
            // the building's primary skill.
            workerSlot.Villager.StatsOwner.IncreaseStat(workerSlot.Villager.BuildingSlot.Building.BuildingProfile.BuildingPrimarySkill.Id, (float)primarySkillAmount.Expression.Value);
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
