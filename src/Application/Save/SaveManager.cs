/*
 * Persists game data for any ISerializer by turning its Serialize() result into JSON and writing
 * that JSON string to disk with BinaryFormatter; loading reverses the path and hands the parsed
 * object back through TryDeserialize. Files sit under the Unity persistent data folder, split per
 * platform and, with Steam running, per Steam user. Init must run before any save or load, because
 * it creates the three serializers and installs the JSON defaults that both directions depend on.
 * On Start the option file is loaded, or a UI language is picked when none can be loaded.
 */
using Framework;
using Framework.Steam;
using Framework.Save;
using Kingdom.Application.Generic;
using Newtonsoft.Json;
using System.Linq;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using TPLib;
using TPLib.Log;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine.SceneManagement;
using Localization = TPLib.Localization;

namespace Kingdom.Application.Save
{
    public class SaveManager : Manager<SaveManager>
    {
        public static class Constants
        {
            public const string SaveFolderName = "Save";
            public const string UnityFolderName = "Unity";
            public const string SteamFolderName = "Steam";
            public const string BackupFolderName = "Backup";
        }

        /// <summary>
        /// Limits BinaryFormatter to the one type a save holds, a string. Any other type named in
        /// the stream throws SerializationException, which TryLoad treats as a corrupted save
        /// unless error checks are disabled.
        /// </summary>
        private sealed class StringOnlyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(string).FullName)
                {
                    return typeof(string);
                }

                throw new SerializationException("Unexpected type in save file: " + typeName);
            }
        }

        /// <summary>
        /// Set only inside Save, true from just before the save work starts until the file has been
        /// written and closed.
        /// </summary>
        public bool CurrentlySaving { get; protected set; }
        public ApplicationSerializer ApplicationSerializer { get; private set; }
        public OptionSerializer OptionSerializer { get; private set; }
        public RunSerializer RunSerializer { get; private set; }
        /// <summary>
        /// Example: with Steam running this gives persistentDataPath/Save/Steam/&lt;steam
        /// id&gt;/Backup, and without Steam it gives persistentDataPath/Save/Unity/Backup.
        /// </summary>
        public static string BackupFolderPath { get { return PlatformFolderPath + "/" + Constants.BackupFolderName; } }
        public static string PlatformFolderPath { get { return SaveFolderPath + "/" + PlatformFolderName; } }
        public static string SaveFolderPath { get { return UnityEngine.Application.persistentDataPath + "/" + Constants.SaveFolderName; } }

        /// <summary>
        /// Read on each access, so the result changes if SteamManager becomes initialized later.
        /// Saves from different Steam accounts then land in separate folders.
        /// </summary>
        private static string PlatformFolderName
        {
            get
            {
                if (SteamManager.IsInitialized)
                {
                    return $"{Constants.SteamFolderName}/{Steamworks.SteamUser.GetSteamID()}";
                }

                return Constants.UnityFolderName;
            }
        }


        // DEBUG -------------------------------

        public static bool ErrorCheckDisabled { get; set; }


        // EVENTS ------------------------------

        public event System.Action OnBeforeSaveAndQuit = delegate() {};
        /// <summary>
        /// Both events start with an empty handler, so Save can raise them without a null check.
        /// </summary>
        public event System.Action OnSaveComplete = delegate () {};


        // INIT --------------------------------

        public static void InitJsonSettings()
        {
            // With Auto, JSON.NET writes a $type entry when a value's runtime type differs from
            // its declared type. This lets polymorphic save data come back as the same concrete
            // types. It applies to every JsonConvert call that uses the default settings,
            // including the one in Save.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
            };
        }

        public static bool IsPlatformDirectoryExists()
        {
            return Directory.Exists(PlatformFolderPath);
        }

        public static bool IsBackupDirectoryExists()
        {
            return Directory.Exists(BackupFolderPath);
        }

        public static bool IsRootDirectoryExists()
        {
            return Directory.Exists(SaveFolderPath);
        }

        /// <summary>
        /// JSON settings go first so that no serializer is used before they are in place.
        /// </summary>
        public void Init()
        {
            InitJsonSettings();
            RunSerializer = new RunSerializer();
            ApplicationSerializer = new ApplicationSerializer();
            OptionSerializer = new OptionSerializer();
        }

        /// <summary>
        /// Returns false and leaves the game state untouched when the file is missing, when the
        /// binary string cannot be read, when DeserializeObject yields null, or when TryDeserialize
        /// refuses the data. Only the binary failure and the TryDeserialize failure call
        /// TriggerLoadCorruption.
        /// </summary>
        public bool TryLoad(ISerializer serializer)
        {
            Log($"Trying to load a save at path {serializer.FilePath}...");

            if (!serializer.IsFileExists())
            {
                Log($"Load failed because we can't find a save with the path {serializer.FilePath}.");
                return false;
            }

            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new StringOnlyBinder();
            FileStream fileStream = File.Open(serializer.FilePath, FileMode.Open);
            string jsonStr;

            // With error checks disabled, a deserialization exception is not caught and reaches
            // the caller instead of being reported as corruption.
            if (ErrorCheckDisabled)
            {
                jsonStr = (string)binaryFormatter.Deserialize(fileStream);
            }
            else
            {
                try
                {
                    jsonStr = (string)binaryFormatter.Deserialize(fileStream);
                }
                catch (Exception e)
                {
                    LogError($"Failed to binaryFormatter.Deserialize: {e}");
                    serializer.TriggerLoadCorruption();
                    fileStream.Close();
                    return false;
                }
            }

            // A null result is taken as a failed load without calling TriggerLoadCorruption.
            ISerializedData saveData = serializer.DeserializeObject(jsonStr);
            
            if (saveData == null)
            {
                fileStream.Close();
                return false;
            }

            bool isLoadSuccessful = serializer.TryDeserialize(saveData);

            if (!isLoadSuccessful)
            {
                LogError("Failed to serializer.TryDeserializeObject save with the path " + serializer.FilePath + ".");
                serializer.TriggerLoadCorruption();
                fileStream.Close();
                return false;
            }

            fileStream.Close();

            Log("Successfully loaded a save file with the path " + serializer.FilePath + ".");
            return true;
        }

        /// <summary>
        /// With triggerOnBeforeQuit set, OnBeforeSaveAndQuit runs first, so its listeners can
        /// update state before BeforeSerialize and Serialize read it.
        /// </summary>
        public void Save(ISerializer serializer, bool triggerOnBeforeQuit = false)
        {
            if (triggerOnBeforeQuit)
            {
                OnBeforeSaveAndQuit();
            }

            CurrentlySaving = true;

            Log($"Saving {serializer.GetType().Name} at path {serializer.FilePath}...");

            // Only the platform folder is created here, not the backup folder. File.Create
            // overwrites an existing save.
            if (!serializer.IsFileExists())
            {
                CheckAndCreateSaveDirectory();
            }

            serializer.BeforeSerialize();

            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // The data is turned into JSON first and then stored as one string, which is the only
            // type StringOnlyBinder accepts when the file is read back.
            string jsonStr = JsonConvert.SerializeObject(serializer.Serialize());
            FileStream fileStream = File.Create(serializer.FilePath);

            binaryFormatter.Serialize(fileStream, jsonStr);
            fileStream.Close();

            Log($"{serializer.GetType().Name} saved at path {serializer.FilePath}.");
            CurrentlySaving = false;

            OnSaveComplete();
        }

        /// <summary>
        /// A stored options file takes precedence. Otherwise the language comes from Steam, then
        /// from the system language, and finally falls back to English.
        /// </summary>
        private void Start()
        {
            if (TryLoad(OptionSerializer))
            {
                return;
            }
            
            if (SteamManager.IsInitialized)
            {
                string steamLanguage = Steamworks.SteamUtils.GetSteamUILanguage();
                
                // Capitalizes the first letter, so for example "english" becomes "English" to
                // match the keys used below.
                steamLanguage = steamLanguage[0].ToString().ToUpper() + steamLanguage.Substring(1);

                // Steam language codes listed in the localisation settings are mapped to their
                // language names. Names not in the list are checked as they are.
                if (TPSingleton<SettingsLinker>.Instance.LocalisationSettings.GetSteamLanguageKeys().Contains(steamLanguage))
                {
                    steamLanguage = TPSingleton<SettingsLinker>.Instance.LocalisationSettings.GetSteamLanguageName(steamLanguage);
                }

                if (Localization.Localizer.knownLanguages.Contains(steamLanguage))
                {
                    Localization.Localizer.language = steamLanguage;
                    return;
                }

                // An unrecognized Steam language does not stop the process; the system language is
                // tried next.
                LogError("Steam currrent language not recognized " + steamLanguage + ".");
            }

            if (Localization.Localizer.knownLanguages.Contains(UnityEngine.Application.systemLanguage.ToString()))
            {
                Localization.Localizer.language = UnityEngine.Application.systemLanguage.ToString();
            }
            else
            {
                LogError("Currrent system language not recognized " + UnityEngine.Application.systemLanguage.ToString() + ".");
                Localization.Localizer.language = "English";
            }
        }

        private void CheckAndCreateSaveDirectory()
        {
            if (!IsPlatformDirectoryExists())
            {
                Log($"Created the directory to save inside {PlatformFolderPath}.");
                Directory.CreateDirectory(PlatformFolderPath);
            }
        }

        public void CheckAndCreateBackupDirectory()
        {
            if (!IsBackupDirectoryExists())
            {
                Log($"Created the backup directory {BackupFolderPath}.");
                Directory.CreateDirectory(BackupFolderPath);
            }
        }


        // DEBUG METHODS -----------------------

        [DevConsoleCommand("SaveDisableErrorCheck", Options = DevConsoleCommandOptions.SearchSuggestion)]
        public static void DBG_SaveDisableErrorCheck(bool isDisabled = true)
        {
            // Called without an argument, this disables error checks, because the parameter
            // defaults to true.
            ErrorCheckDisabled = isDisabled;
        }

        [DevConsoleCommand("Save")]
        public static void DBG_Save()
        {
            // Console shortcuts that go through the singleton instance and act only on the run
            // save.
            Instance.Save(Instance.RunSerializer);
        }

        [DevConsoleCommand("Load")]
        public static void DBG_Load()
        {
            if (!Instance.TryLoad(Instance.RunSerializer))
            {
                DebugManager.Instance.LogDevConsoleError("Can't find any save file.");
            }
        }
    }
}
