/*
 * Picks either a local modifier or a global formula passed in by the caller and applies it to a
 * base value. It uses a ModifierFormulaCalculation that is created on first use and kept between
 * calls. An active local modifier wins. Otherwise the global formula is used, unless the global
 * modifier is opted out. With no formula, the base value is returned unchanged.
 */
using System;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [Serializable]
    public class RunGlobalOrLocalDifficultyModifier
    {
        #region Properties

        public bool CanGetLocalModifierFormula { get { return LocalDifficultyModifier != null && LocalDifficultyModifier.HasActiveModifier; } }
        public bool DontApplyGlobalDifficultyModifier { get { return dontApplyGlobalDifficultyModifier; } }
        public bool IsDebugActive { get { return isDebugActive; } }
        public RunDifficultyModifier LocalDifficultyModifier { get { return localDifficultyModifier; } }
        public RunDifficultyModifierFormula ModifierFormula { get; set; }

        #endregion

        #region Fields

        [SerializeField] private RunDifficultyModifier localDifficultyModifier = new RunDifficultyModifier();

        [SerializeField] private bool dontApplyGlobalDifficultyModifier = false;
        [SerializeField] private bool isDebugActive = false;

        /// <summary>
        /// Not serialized, so it is created again on the first call after deserialization. Reusing
        /// it lets ChangeModifierFormula keep the parsed expression while the difficulty id stays
        /// the same.
        /// </summary>
        [NonSerialized] private ModifierFormulaCalculation modifierFormulaCalculation;

        private float currentBaseValue;

        #endregion

        #region Methods

        public float GetModifiedValue(float newBaseValue, RunDifficultyModifierFormula newGlobalModifierFormula)
        {
            currentBaseValue = newBaseValue;

            // When modifiers are disabled, the method returns before any formula is chosen, so
            // ModifierFormula keeps its previous value.
            if (RunSettingsManager.DisableDifficultyModifiers)
            {
                return currentBaseValue;
            }

            if (CanGetLocalModifierFormula)
            {
                // An active local modifier with no formula for the current difficulty yields null,
                // and the global formula is not used in its place.
                ModifierFormula = GetLocalModifierFormula();
            }
            else
            {
                ModifierFormula = !DontApplyGlobalDifficultyModifier ? newGlobalModifierFormula : null;
            }

            if (IsDebugActive)
            {
                UnityEngine.Debug.Log($"GetModifiedValue, this.ModifierFormula : {ModifierFormula}, Use local modifier: {LocalDifficultyModifier.UseDifficultyModifier}, local modifier difficulty: {LocalDifficultyModifier.DifficultyModifier}");
            }

            if (ModifierFormula != null)
            {
                if (modifierFormulaCalculation == null)
                {
                    modifierFormulaCalculation = new ModifierFormulaCalculation(ModifierFormula, currentBaseValue);
                }
                else
                {
                    modifierFormulaCalculation.ChangeModifierFormula(ModifierFormula);
                }

                modifierFormulaCalculation.IsDebugActive = isDebugActive;
                // The base value is passed again because the constructor's value only applies to a
                // freshly created calculator, and this overload overwrites it on each call.
                return modifierFormulaCalculation.GetModifiedValue(currentBaseValue);
            }

            return currentBaseValue;
        }

        protected RunDifficultyModifierFormula GetLocalModifierFormula()
        {
            return LocalDifficultyModifier?.GetDifficultyModifierFormula();
        }

        #endregion
    }
}
