/*
 * Serializable data that pairs one difficulty with a numeric modifier, the formula text and a
 * short display text.
 */
using Kingdom.Application.Generic.ScriptableData;
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [Serializable]
    public class RunDifficultyModifierFormula
    {
        #region Fields

        [SerializeField] private RunDifficultySettings refDifficulty;
        [SerializeField] private float modifier = 1f;
        /// <summary>
        /// ModifierFormulaCalculation parses this text and sets its BaseValue and Modifier
        /// parameters. With the default modifier of 1, the default formula returns the base value
        /// unchanged.
        /// </summary>
        [SerializeField] private string strFormula = "BaseValue * Modifier";
        [SerializeField][Tooltip("Used to display what does the modifier\nExample: x2, +50%, -25%, x0.75")] private string modifierText;

        #endregion

        #region Properties

        public RunDifficultySettings DifficultySettings { get { return refDifficulty; } }
        public float Modifier { get { return modifier; } }
        public string ModifierText { get { return modifierText; } }
        public string StrFormula { get { return strFormula; } }

        #endregion

        #region Methods

        #region Debugs

        public string GetStrDebugFormula()
        {
            // The null-conditional operator lets a formula with no difficulty still print, showing
            // an empty id.
            return $"refDifficulty: {refDifficulty?.Id}, modifier: {modifier}, modifierText: {modifierText}, formula: {strFormula}";
        }

        #endregion

        #endregion
    }
}
