/*
 * ScriptableObject asset that gathers the run-setting catalogues (difficulties, difficulty
 * modifiers, presets, durations and systems) and holds references to a classic difficulty and a
 * customized preset. Init forwards to each catalogue's own Init, in a fixed order.
 */
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run All Settings Items 01", menuName = "Kingdom/Application/Run Settings/Run All Settings Items", order = 0)]
    public class RunAllSettingsItems : ScriptableObject
    {
        #region Fields

        [SerializeField] private RunDifficultySettingsItems difficultySettingsItems;
        [SerializeField] private RunDifficultyModifierSettingsItems difficultyModifierSettingsItems;
        [SerializeField] private RunPresetSettingsItems presetSettingsItems;
        [SerializeField] private RunDurationSettingsItems runDurationSettingsItems;
        [SerializeField] private RunSystemSettingsItems systemSettingsItems;

        [SerializeField] private RunDifficultySettings classicDifficulty;
        [SerializeField] private RunPresetSettings customizedPreset;

        #endregion

        #region Properties

        public RunDifficultySettings ClassicDifficulty { get { return classicDifficulty; } }
        public RunPresetSettings CustomizedPreset { get { return customizedPreset; } }
        public RunDifficultySettingsItems DifficultySettingsItems { get { return difficultySettingsItems; } }
        public RunDifficultyModifierSettingsItems DifficultyModifierItems { get { return difficultyModifierSettingsItems; } }
        public RunPresetSettingsItems PresetSettingsItems { get { return presetSettingsItems; } }
        public RunDurationSettingsItems RunDurationSettingsItems { get { return runDurationSettingsItems; } }
        public RunSystemSettingsItems SystemSettingsItems { get { return systemSettingsItems; } }

        #endregion

        #region Methods

        /// <summary>
        /// Call this before looking up any modifier formula, because the modifier catalogue's Init
        /// fills each modifier's lookup dictionary. All five catalogue fields must be assigned in
        /// the asset, or this throws a NullReferenceException.
        /// </summary>
        public void Init()
        {
            difficultySettingsItems.Init();
            difficultyModifierSettingsItems.Init();
            presetSettingsItems.Init();
            runDurationSettingsItems.Init();
            systemSettingsItems.Init();
        }

        #endregion
    }
}
