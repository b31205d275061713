/*
 * Scene manager that owns the RunSettings asset used in game, plus a separate runtime RunSettings
 * created for the main menu. The menu copy is built with CreateInstance and is not initialized
 * here, so until other code fills it, it holds a null duration and preset and an empty dictionary.
 * InitRunSettingsFromMainMenu copies it into the in-game asset. Saving and loading wrap
 * RunSettings' own serialized form, and a static flag toggled from the console can switch off
 * difficulty modifiers.
 */
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    /// <summary>
    /// Class Saved
    /// </summary>
    public class RunSettingsManager : Manager<RunSettingsManager>, ISerializable
    {
        #region Variables
        // Start variables serialized
        [SerializeField, Tooltip("Run Settings used in game")]  RunSettings refRunSettings = null;
        // End variables serialized

        #region Serializer Classes
        public class RunSettingsManagerSerialized : ISerializedData
        {
            /// <summary>
            /// Wraps the nested RunSettings data so the manager has its own save type.
            /// </summary>
            public RunSettings.RunSettingsSerialized RunSettingsSerialized { get; set; }
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Static, so it is shared regardless of manager instance; in this class it changes only
        /// through the console command.
        /// </summary>
        public static bool DisableDifficultyModifiers { get; set; } = false;
        public RunSettings MainMenuRunSettings { get; protected set; }
        /// <summary>
        /// Returns the serialized asset reference itself, so runtime changes land on that asset
        /// object.
        /// </summary>
        public RunSettings RunSettings => refRunSettings;
        #endregion

        #region Init/Deserialize/Serialize Methods
        public void Init(RunSettingsManagerSerialized runSettingsManagerSave = null)
        {
            // Created only once, so repeated Init calls keep whatever the main menu has already
            // set.
            if(MainMenuRunSettings == null)
            {
                MainMenuRunSettings = ScriptableObject.CreateInstance<RunSettings>();
            }

            if(runSettingsManagerSave == null)
            {
                RunSettings.Init();
                return;
            }

            Deserialize(runSettingsManagerSave);
        }

        public void InitRunSettingsFromMainMenu()
        {
            // Copying a menu instance whose duration and preset are still null keeps the asset's
            // own values, but replaces its difficulties with the menu's, possibly empty,
            // dictionary.
            RunSettings.Copy(MainMenuRunSettings);
        }

        [DevConsoleCommand("RunSettingsSetDisableDifficultyModifiers")]
        public static void DBG_RunSettingsSetDisableDifficultyModifiers(bool areDisabled = true)
        {
            DisableDifficultyModifiers = areDisabled;
            TPSingleton<DebugManager>.Instance.LogDevConsole($"Change DeactivateDifficultyModifiers, new value: {DisableDifficultyModifiers}");
        }

        public void Deserialize(ISerializedData serializedData)
        {
            RunSettingsManagerSerialized output = serializedData as RunSettingsManagerSerialized;

            // A null nested RunSettingsSerialized makes RunSettings.Deserialize fall back to its
            // reference-based Init.
            RunSettings.Deserialize(output.RunSettingsSerialized);
        }

        public ISerializedData Serialize()
        {
            RunSettingsManagerSerialized output = new RunSettingsManagerSerialized();

            // The as cast succeeds because RunSettings.Serialize always returns a
            // RunSettingsSerialized.
            output.RunSettingsSerialized = RunSettings.Serialize() as RunSettings.RunSettingsSerialized;

            return output;
        }
        #endregion
    }
}
