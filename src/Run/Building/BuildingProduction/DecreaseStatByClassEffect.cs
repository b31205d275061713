/*
 * Building production effect that lowers one stat on the slot's villager. The amount is looked up
 * by the villager's current class. An optional formula string can transform that amount, with "#"
 * standing for the class value. Triggering applies the decrease only when a villager is present
 * and the conditions were met. The tooltip shows the same value negated. The effect keeps no saved
 * state, and its init, refresh and remove hooks do nothing.
 */
using System;
using System.Linq;
using System.Text;
using Framework.Expression;
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class DecreaseStatByClassEffect : BuildingProductionEffect, ISerializable
    {
        [SerializeField] Stat.Stat statDecreased;
        /// <summary>
        /// Maps each class to its base decrease amount; entries are matched by class Id.
        /// </summary>
        [SerializeField] ClassFloatDictionary decreasedValuesByClass;
        [SerializeField]
        string formula = string.Empty;

        public override string DescriptionLoca => Localizer.Format(DescriptionKey, statDecreased.StylizedLocalizedName);

        public override string Id => Constants.Id;
        public Stat.Stat StatDecreased => statDecreased;



        public static class Constants
        {
            public const string Id = "DecreaseStatByClass";
        }



        public override bool CanTriggerEffect()
        {
            return true;
        }

        public override void EnableEffect()
        {
        }

        public override GenericTooltipSystem.TooltipClientInterfaces.ImportanceString[] GetTooltipComputationLocaLine(
            WorkerSlot workerSlot)
        {
            StringBuilder stringBuilder = new StringBuilder();

            // The morale stat gets a sprite and its colored name; other stats show their small
            // stylized name.
            if (this.statDecreased.Id != TownManager.MoraleStat.Id)
                stringBuilder.Append(this.statDecreased.StylizedSmallLocalizedName).Append(" : ");
            else
                stringBuilder
                    .AppendFormat("<sprite name=\"{0}\">", "MoraleBad")
                    .AppendUnbreakableSpace()
                    .Append(this.statDecreased.ColoredLocalizedName)
                    .Append(" : ");

            var value = this.GetValue(workerSlot);

            // A minus sign is put before the value, which is shown with at most three decimals,
            // e.g. 1.23456 gives "-1.235".
            stringBuilder.AppendFormat("<style=\"Number\">{0}{1}</style>", "-", value.ToString("0.###"));

            return new[] { stringBuilder.ToImportanceString() };
        }

        /// <summary>
        /// Returns the class value without applying the formula; it needs a villager in the slot.
        /// </summary>
        public float GetBaseValue(WorkerSlot workerSlot)
        {
            var decreasedClass = this.decreasedValuesByClass.FirstOrDefault(villagerClass => villagerClass.Key.Id == workerSlot.Villager.ClassesOwner.CurrentClass.Id);

            return decreasedClass.Value;
        }

        /// <summary>
        /// Needs a villager in the slot, because it reads the villager's current class.
        /// </summary>
        public float GetValue(WorkerSlot workerSlot)
        {
            var decreasedClass = this.decreasedValuesByClass.FirstOrDefault(villagerClass => villagerClass.Key.Id == workerSlot.Villager.ClassesOwner.CurrentClass.Id);

            var baseValue = decreasedClass.Value;
            var formulaToEval = this.formula;

            if (this.formula != string.Empty)
            {
                // The invariant culture keeps "." as the decimal separator. E.g. formula "# * 2"
                // with a class value of 1.5 becomes "1.5 * 2", which gives 3.
                formulaToEval = formulaToEval.Replace("#", baseValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                // The formula is parsed again on each call, then building and upgrade data fill
                // its parameters.
                Expression expression = FormulaManager.Parser.EvaluateExpression(formulaToEval);
                FormulaManager.FindBuildingDatas(expression, workerSlot);
                FormulaManager.FindBuildingUpgradeDatas(expression, workerSlot);
                baseValue = (float)expression.Value;
            }

            return baseValue;
        }

        public override void Init()
        {
        }

        public override void RefreshEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
        }

        public override void RemoveEffect(WorkerSlot oldWorkerSlot)
        {
        }

        public override void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // Without a villager, or with unmet conditions, nothing happens.
            if (workerSlot.Villager == null || !conditionsHaveBeenMet)
                return;

            var decreasedValue = this.GetValue(workerSlot);

            TPSingleton<TownManager>.Instance.BuildingOwner.Log(
                $"{workerSlot.Villager.Id} triggered DecreaseStatByClassEffect in {workerSlot.Building.Id} and decrease {decreasedValue} in {this.statDecreased.Id}.");

            workerSlot.Villager.StatsOwner.DecreaseStat(statDecreased.Id, decreasedValue);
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
