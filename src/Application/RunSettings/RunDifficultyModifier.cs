/*
 * Serializable toggle plus a modifier-settings reference that selects the formula for the
 * difficulty currently chosen for that modifier's system.
 */
using Kingdom.Application.Generic.ScriptableData;
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [Serializable]
    public class RunDifficultyModifier
    {
        #region Fields

        [SerializeField] private bool useDifficultyModifier = false;
        [SerializeField] private RunDifficultyModifierSettings difficultyModifier;

        #endregion

        #region Properties

        /// <summary>
        /// Both the toggle and an assigned settings asset are needed for the modifier to count as
        /// active.
        /// </summary>
        public bool HasActiveModifier { get { return UseDifficultyModifier && DifficultyModifier != null; } }
        public RunDifficultyModifierSettings DifficultyModifier { get { return difficultyModifier; } }
        public bool UseDifficultyModifier { get { return useDifficultyModifier; } }

        #endregion

        #region Methods

        public RunDifficultyModifierFormula GetDifficultyModifierFormula()
        {
            if(!HasActiveModifier)
            {
                return null;
            }

            // A system with no chosen difficulty passes a null id, and the settings lookup returns
            // null for it.
            return difficultyModifier.GetDifficultyModifierFormula(RunSettingsManager.Instance.RunSettings.GetSystemDifficulty(DifficultyModifier.SystemSettings)?.Id);
        }

        #endregion
    }
}
