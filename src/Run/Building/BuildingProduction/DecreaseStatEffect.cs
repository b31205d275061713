/*
 * Building production effect that lowers one stat on the slot's villager by the value of a
 * serialized formula. Before each evaluation, the formula's parameters are filled from the
 * villager's stats, then from building data, then from building upgrade data. Triggering applies
 * the decrease only when a villager is present, the conditions were met and the value is positive.
 * GetStatValue and GetUpgrade read values for the parameter names the formula uses. The effect
 * keeps no saved state.
 */
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic.Tooltip;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using System;
using System.Linq;
using System.Text;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class DecreaseStatEffect : BuildingProductionEffect, ISerializable
    {
        [SerializeField] Stat.Stat statDecreased;
        [SerializeField]
        Formula amount;

        /// <summary>
        /// The description takes the stat's small stylized name and the raw formula text.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, statDecreased.StylizedSmallLocalizedName, amount.FormulaString);
        
        public override string Id => Constants.Id;
        public Stat.Stat StatDecreased => statDecreased;




        public static class Constants
        {
            public const string Id = "DecreaseStat";
        }



        public override bool CanTriggerEffect()
        {
            return true;
        }

        public override void EnableEffect()
        {
        }

        /// <summary>
        /// Needs a villager in the slot; fills the parameters in the order stats, building data,
        /// upgrades, then evaluates.
        /// </summary>
        public float GetValue(WorkerSlot workerSlot)
        {
            FormulaManager.FindStats(amount.Expression, workerSlot.Villager.StatsOwner);
            FormulaManager.FindBuildingDatas(amount.Expression, workerSlot);
            FormulaManager.FindBuildingUpgradeDatas(amount.Expression, workerSlot);

            return (float)amount.Expression.Value;
        }
        /// <summary>
        /// Finds the first formula parameter, in the parameters' enumeration order, that is a known
        /// stat id. It returns that stat's final value on the villager and outputs the stat. When
        /// none matches, it returns 0 and outputs null.
        /// </summary>
        public float GetStatValue(WorkerSlot workerSlot, out Stat.Stat stat)
        {
            float returnrecoltageBonus = 0;
            stat = null;

            foreach (string variable in this.amount.Expression.Parameters.Keys)
            {
                if (StatsOwner.ExistingStatIds.Contains(variable))
                {
                    stat = workerSlot.Villager.StatsOwner.GetStatById(variable);
                    returnrecoltageBonus = workerSlot.Villager.StatsOwner.GetStatById(variable).GetFinalValue();
                    break;
                }
            }

            return returnrecoltageBonus;
        }

        public override GenericTooltipSystem.TooltipClientInterfaces.ImportanceString[] GetTooltipComputationLocaLine(
            WorkerSlot workerSlot)
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (this.statDecreased.Id != TownManager.MoraleStat.Id)
                stringBuilder.Append(this.statDecreased.StylizedSmallLocalizedName).Append(" : ");
            else
                stringBuilder
                    .AppendFormat("<sprite name=\"{0}\">", "MoraleBad")
                    .AppendUnbreakableSpace()
                    .Append(this.statDecreased.ColoredLocalizedName)
                    .Append(" : ");

            var value = this.GetValue(workerSlot);

            stringBuilder.AppendFormat("<style=\"Number\">{0}{1}</style>", "-", value.ToString("0.###"));

            return new[] { stringBuilder.ToImportanceString() };
        }

        /// <summary>
        /// Returns an upgrade percentage only when the formula uses a parameter of that name. E.g.
        /// key "UpgradeNeed" returns Need.ReduceNeedPercentage. "UpgradeProd" and "UpgradeProd1"
        /// both read the production upgrade at index 0. An unknown key, or a key the formula lacks,
        /// gives 0.
        /// </summary>
        public float GetUpgrade(WorkerSlot workerSlot, string key)
        {
            foreach (string variable in this.amount.Expression.Parameters.Keys)
            {
                if (variable == "UpgradeProd1" && key == "UpgradeProd1")
                {
                    return workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).BoostProductionPercentage;
                }
                else if (variable == "UpgradeProd2" && key == "UpgradeProd2")
                {
                    return workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).BoostProductionPercentage;
                }
                else if (variable == "UpgradeProd" && key == "UpgradeProd")
                {
                    return workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).BoostProductionPercentage;
                }
                else if (variable == "UpgradeNeed" && key == "UpgradeNeed")
                {
                    return workerSlot.Building.BuildingUpgrades.Need.ReduceNeedPercentage;
                }
                else if (variable == "UpgradeHealthImpact" && key == "UpgradeHealthImpact")
                {
                    return workerSlot.Building.BuildingUpgrades.HealthImpact.HealthImpactPercentage;
                }
                else if (variable == "UpgradeMoralImpact" && key == "UpgradeMoralImpact")
                {
                    return workerSlot.Building.BuildingUpgrades.MoralImpact.MoralImpactPercentage;
                }
            }
            return 0f;
        }

        

    /// <summary>
    /// Prepares the formula so the other methods can fill and evaluate it.
    /// </summary>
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

        /// <summary>
        /// Debug text: the raw stat id and the formula string.
        /// </summary>
        public override string ToString()
        {
            return $"Decrease <size=130%><b>{this.statDecreased.Id}</b></size>: {amount.FormulaString}";
        }

        public override void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // Without a villager, or with unmet conditions, nothing is evaluated.
            if (workerSlot.Villager == null || !conditionsHaveBeenMet)
                return;

            FormulaManager.FindStats(amount.Expression, workerSlot.Villager.StatsOwner);
            FormulaManager.FindBuildingDatas(amount.Expression, workerSlot);
            FormulaManager.FindBuildingUpgradeDatas(amount.Expression, workerSlot);

            float value = (float)amount.Expression.Value;

            // Zero or negative results cause no decrease and no log, so this effect never raises
            // the stat.
            if (value > 0)
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Log(
                $"{workerSlot.Villager.Id} triggered DecreaseStatEffect in {workerSlot.Building.Id} and decrease {value} in {this.statDecreased.Id} (formula: {this.amount.FormulaString}).");
                workerSlot.Villager.StatsOwner.DecreaseStat(statDecreased.Id, (float)this.amount.Expression.Value);
            }
        }

        #region Serialization

        public override void Deserialize(ISerializedData serializedData)
        {
        }

        /// <summary>
        /// No state to save; the owner stores a null entry for this effect.
        /// </summary>
        public override ISerializedData Serialize()
        {
            return null;
        }

        #endregion
    }
}
