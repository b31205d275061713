/*
 * Asset for one difficulty modifier that is tied to a system and holds one formula per difficulty.
 * Init rebuilds a dictionary keyed by difficulty id from the serialized array.
 * GetDifficultyModifierFormula reads only that dictionary, so it returns null for every id until
 * Init has run.
 */
using Kingdom.Application.Generic.ScriptableData;
using Kingdom.Application.RunSettings;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Difficulty Modifier Settings", menuName = "Kingdom/Application/Run Settings/Run Difficulty Modifier Settings", order = 0)]
    public class RunDifficultyModifierSettings : SerializedScriptableObject, IIdentifiableScriptableObject
    {
        #region Fields

        [SerializeField] private string id;
        [SerializeField] private RunSystemSettings refSystemSettings;

        /// <summary>
        /// Filled only by Init from the difficultyModifiers array.
        /// </summary>
        private Dictionary<string, RunDifficultyModifierFormula> dicoDifficultyModifiers = new Dictionary<string, RunDifficultyModifierFormula>();
        [SerializeField] private RunDifficultyModifierFormula[] difficultyModifiers;

        #endregion

        #region Properties

        public string Id { get { return id; } }
        public string IdentifierId { get { return id; } }
        public bool IdentifierIdVisible { get { return false; } }
        public RunSystemSettings SystemSettings { get { return refSystemSettings; } }

        #endregion

        #region Methods

        public RunDifficultyModifierFormula GetDifficultyModifierFormula(string difficultyId)
        {
            // The null or empty check comes first because ContainsKey throws on a null key.
            if(!string.IsNullOrEmpty(difficultyId) && HasDifficultyModifier(difficultyId))
            {
                return dicoDifficultyModifiers[difficultyId];
            }

            return null;
        }

        public bool HasDifficultyModifier(string difficultyId)
        {
            return dicoDifficultyModifiers.ContainsKey(difficultyId);
        }

        public void Init()
        {
            if (dicoDifficultyModifiers == null)
            {
                dicoDifficultyModifiers = new Dictionary<string, RunDifficultyModifierFormula>();
            }

            if (dicoDifficultyModifiers.Count > 0)
            {
                dicoDifficultyModifiers.Clear();
            }

            // The first entry for each difficulty id wins. For example, with two formulas for
            // "Hard", only the earlier one is kept. Every entry needs a difficulty reference, or
            // reading its Id throws.
            for(int i = 0; i < difficultyModifiers.Length; ++i)
            {
                if (dicoDifficultyModifiers.ContainsKey(difficultyModifiers[i].DifficultySettings.Id))
                {
                    continue;
                }

                dicoDifficultyModifiers.Add(difficultyModifiers[i].DifficultySettings.Id, difficultyModifiers[i]);
            }
        }

        #region Debugs

        /// <summary>
        /// Builds one line per serialized formula, each starting with a newline. Returns an empty
        /// string when the array is null or empty.
        /// </summary>
        public string DebugDifficultyModifierFormulas()
        {
            string debugText = string.Empty;
            if (difficultyModifiers == null || difficultyModifiers.Length == 0)
                return debugText;

            for (int i = 0; i < difficultyModifiers.Length; ++i)
            {
                debugText += $"\n{difficultyModifiers[i].GetStrDebugFormula()}";
            }
            return debugText;
        }

        #endregion

        #endregion
    }
}
