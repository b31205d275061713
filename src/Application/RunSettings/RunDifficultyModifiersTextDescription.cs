/*
 * Asset that describes how a group of difficulty modifiers is presented: a title key, subtitle
 * keys and the list of modifier settings. GetDifficultyModifiersFormulas collects, for one
 * difficulty, the formula of each listed modifier and skips modifiers that have none for it. It
 * can then sort the formulas in ascending order of their numeric Modifier. The lookups rely on
 * each modifier settings asset having been initialized first.
 */
using Kingdom.Application.Generic.ScriptableData;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Difficulty Modifiers Text Description", menuName = "Kingdom/Application/Run Settings/Run Difficulty Modifiers Text Description", order = 0)]
    public class RunDifficultyModifiersTextDescription : SerializedScriptableObject
    {
        #region Fields

        [SerializeField] private string titleTextKey;
        [SerializeField] private string[] subtitlesTextKey;

        [SerializeField][Tooltip("True -> first and last modifier are picked after ordering them and subtitles will be ignored if only one modifier fits difficulty.\nFalse -> modifiers are picked in the modifiers order.")] private bool hasMixMaxValues = false;
        [SerializeField][Tooltip("True -> sort modifiers with ascending order.\nFalse -> modifiers won't be sorted and are picked in the scriptable order.")] private bool orderModifierByMinMax = false;

        [SerializeField] private RunDifficultyModifierSettings[] difficultyModifiers;

        #endregion

        #region Properties

        public bool HasMixMaxValues { get { return hasMixMaxValues; } }
        /// <summary>
        /// Enabling HasMixMaxValues forces sorting, whatever orderModifierByMinMax is set to.
        /// </summary>
        public bool OrderModifierByMinMax { get { return HasMixMaxValues || orderModifierByMinMax; } }
        public string[] SubtitlesTextKey { get { return subtitlesTextKey; } }
        public string TitleTextKey { get { return titleTextKey; } }

        #endregion

        #region Methods

        public List<RunDifficultyModifierFormula> GetDifficultyModifiersFormulas(RunDifficultySettings difficulty)
        {
            List<RunDifficultyModifierFormula> lstDifficultyModifierFormulas = new List<RunDifficultyModifierFormula>();

            // Returns an empty list rather than null, so callers can iterate the result directly.
            if (difficultyModifiers == null || difficultyModifiers.Length == 0)
            {
                return lstDifficultyModifierFormulas;
            }

            {
                RunDifficultyModifierFormula difficultyModifierFormula;
                for (int i = 0; i < difficultyModifiers.Length; ++i)
                {
                    // The difficulty argument must not be null, because its Id is read for every
                    // listed modifier.
                    difficultyModifierFormula = difficultyModifiers[i].GetDifficultyModifierFormula(difficulty.Id);

                    if (difficultyModifierFormula == null)
                    {
                        continue;
                    }

                    lstDifficultyModifierFormulas.Add(difficultyModifierFormula);
                }
            }

            if (OrderModifierByMinMax)
            {
                // OrderBy is a stable sort, so equal modifiers keep their list order. For example,
                // modifiers of 1.5, 0.75 and 1.0 become 0.75, 1.0, 1.5.
                lstDifficultyModifierFormulas = lstDifficultyModifierFormulas.OrderBy(aModifierFormula => aModifierFormula.Modifier).ToList();
            }

            return lstDifficultyModifierFormulas;
        }

        #endregion
    }
}
