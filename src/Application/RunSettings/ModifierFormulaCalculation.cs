/*
 * Evaluates a difficulty modifier formula against a base value. The constructor stores the base
 * value and parses the formula text through FormulaManager.Parser. ChangeModifierFormula parses
 * again only when the formula refers to a different difficulty id. GetModifiedValue writes
 * BaseValue and Modifier into the parsed expression's parameters and returns the expression's
 * value. While RunSettingsManager.DisableDifficultyModifiers is set, InitFormula clears both the
 * formula and the expression, so the base value passes through unchanged.
 */
using Kingdom.Application.Formula;
using System;
using UnityEngine;

using Expression = Framework.Expression.Expression;
using Number = Framework.Expression.Number;

namespace Kingdom.Application.RunSettings
{
    [Serializable]
    public class ModifierFormulaCalculation
    {
        #region Properties

        public RunDifficultyModifierFormula ModifierFormula { get; private set; }
        public bool IsDebugActive { get; set; }

        #endregion

        #region Fields

        private Expression modifierExpression;
        private float baseValue;

        #endregion

        #region Constructors

        public ModifierFormulaCalculation(RunDifficultyModifierFormula newModifierFormula, float newBaseValue)
        {
            baseValue = newBaseValue;
            InitFormula(newModifierFormula);
        }

        #endregion

        #region Methods

        public void ChangeModifierFormula(RunDifficultyModifierFormula newModifierFormula)
        {
            if (newModifierFormula == null)
            {
                return;
            }

            // Formulas are compared by difficulty id only, so a new formula object for the same
            // difficulty keeps the expression that was already parsed.
            if(ModifierFormula == null || ModifierFormula.DifficultySettings.Id != newModifierFormula.DifficultySettings.Id)
            {
                InitFormula(newModifierFormula);
            }
        }

        public float GetModifiedValue()
        {
            // The expression is null when no formula was given or modifiers were disabled at init.
            // With the default "BaseValue * Modifier", a baseValue of 10 and a modifier of 1.5
            // give 15.
            if (modifierExpression != null)
            {
                ((Number)modifierExpression.Parameters["BaseValue"]).Value = baseValue;
                ((Number)modifierExpression.Parameters["Modifier"]).Value = ModifierFormula.Modifier;

                if (IsDebugActive)
                {
                    UnityEngine.Debug.Log($">> GetModifiedValue: {modifierExpression}, baseValue: {baseValue}, modifier: {ModifierFormula.Modifier}, final value: {modifierExpression.Value}");
                }

                return (float)modifierExpression.Value;
            }

            return baseValue;
        }

        public float GetModifiedValue(float newBaseValue)
        {
            // The base value is stored before the disable check, so a later call to the
            // parameterless overload uses this value.
            baseValue = newBaseValue;
            
            if(RunSettingsManager.DisableDifficultyModifiers)
            {
                return baseValue;
            }
            else
            {
                return GetModifiedValue();
            }
        }

        protected void InitFormula(RunDifficultyModifierFormula newModifierFormula)
        {
            // Clearing both fields makes GetModifiedValue fall back to the raw base value.
            if(RunSettingsManager.DisableDifficultyModifiers)
            {
                ModifierFormula = null;
                modifierExpression = null;
                return;
            }

            ModifierFormula = newModifierFormula;
            modifierExpression = ModifierFormula != null ? FormulaManager.Parser.EvaluateExpression(ModifierFormula.StrFormula) : null;
        }

        #endregion
    }
}
