/*
 * Saves and loads player options: display mode, VSync, resolution, sound and tutorial settings.
 * Serialize reads the current screen values from OptionSettings and asks the sound manager and
 * tutorial settings for their own records. Deserialize applies the same values back. The file
 * lives under SaveFolderPath and uses a different name in the editor than in builds, so the two
 * never overwrite each other's options.
 */
using Framework.Save;
using Newtonsoft.Json;
using System.IO;
using TPLib;
using Kingdom.Application.Option;
using Kingdom.Run.Tutorial;
using Kingdom.Application.Tutorial;
using Kingdom.Application.Generic.Sound;

namespace Kingdom.Application.Save
{
    /// <summary>
    /// Responsible to serialize the Application option data with its own file name, and to save it into files.
    /// Doesn't contain any anonymous method or lambda expression to stay serializable with Newtonsoft.Json
    /// </summary>
    public class OptionSerializer : ISerializer
    {
        public string FilePath => SaveManager.SaveFolderPath + "/" + OptionFileName;

        public const string OptionEditorFileName = "OptionSave_editor.txt";
        public const string OptionBuildFileName = "OptionSave_build.txt";
        /// <summary>
        /// The name is chosen on each access: editor sessions use OptionSave_editor.txt and built
        /// players use OptionSave_build.txt.
        /// </summary>
        private static string OptionFileName => UnityEngine.Application.isEditor ? OptionEditorFileName : OptionBuildFileName;

        /// <summary>
        /// Returns true if the option save file exists and both the root and platform folders exist.
        /// </summary>
        public bool IsFileExists()
        {
            // Both the root and platform folders must exist, even though FilePath is built only
            // from SaveFolderPath.
            if (!SaveManager.IsRootDirectoryExists() || !SaveManager.IsPlatformDirectoryExists())
            {
                return false;
            }

            return File.Exists(FilePath);
        }

        public void TriggerLoadCorruption() { }

        public ISerializedData DeserializeObject(string serializedJson)
        {
            return JsonConvert.DeserializeObject<OptionSerialized>(serializedJson);
        }

        /// <summary>
        /// Always returns true; exceptions from Deserialize are not caught here.
        /// </summary>
        public bool TryDeserialize(ISerializedData serializedData)
        {
            Deserialize(serializedData);
            return true;
        }

        /// <summary>
        /// Deserialize the OptionSerialized data into the application configurations.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            // The fields are read directly, so this requires a non-null OptionSerialized.
            OptionSerialized optionSerialized = serializedData as OptionSerialized;

            OptionSettings.ChangeDisplayMode(optionSerialized.DisplayModeIndex);
            OptionSettings.ChangeVSync(optionSerialized.IsVSyncEnabled);
            OptionSettings.ChangeResolution(optionSerialized.ResolutionWidth, optionSerialized.ResolutionHeight);
            
            TPSingleton<SoundManager>.Instance.Deserialize(optionSerialized.SoundManagerSerialized);
            // Tutorial settings are stored with the options, not with the run.
            // TutorialSettings.Deserialize falls back to its defaults when this record is null.
            TPSingleton<TutorialManager>.Instance.TutorialSettings.Deserialize(optionSerialized.TutorialSettingsSerialized);
        }

        public void BeforeSerialize() { }

        public ISerializedData Serialize()
        {
            // Screen values are taken when Save runs, so the file reflects the mode and resolution
            // active at that moment. This includes the option save that RunSerializer.Serialize
            // triggers.
            OptionSerialized aOptionSerialized = new OptionSerialized()
            {
                SoundManagerSerialized = TPSingleton<SoundManager>.Instance.Serialize() as SoundManager.SoundManagerSerialized,
                TutorialSettingsSerialized = TPSingleton<TutorialManager>.Instance.TutorialSettings.Serialize() as TutorialSettings.TutorialSettingsSerialized,

                DisplayModeIndex = OptionSettings.GetCurrentDisplayModeIndex(),
                IsVSyncEnabled = OptionSettings.GetCurrentVSyncEnable(),
                ResolutionWidth = OptionSettings.CurrentScreenWidth,
                ResolutionHeight = OptionSettings.CurrentScreenHeight
            };
            return aOptionSerialized;
        }

        public class OptionSerialized : ISerializedData
        {
            public int DisplayModeIndex { get; set; }
            public bool IsVSyncEnabled { get; set; }
            public int ResolutionWidth { get; set; }
            public int ResolutionHeight { get; set; }

            public SoundManager.SoundManagerSerialized SoundManagerSerialized { get; set; }
            public TutorialSettings.TutorialSettingsSerialized TutorialSettingsSerialized { get; set; }
        }
    }
}
