/*
 * Saves and loads the application-wide file, which holds meta unlocks, global achievements, run
 * settings and the version text. Serialize gathers each manager's own record into one
 * ApplicationSerialized. DeserializeObject parses JSON text back into that type, and Deserialize
 * hands each part to its manager's init method. The file sits in the platform folder under a fixed
 * name.
 */
using Framework.Save;
using Kingdom.Application.MetaUnlock;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Achievements;
using Newtonsoft.Json;
using System.IO;
using TPLib;

namespace Kingdom.Application.Save
{
    /// <summary>
    /// Responsible to serialize the Application save data with its own file name, and to save it into files.
    /// Doesn't contain any anonymous method or lambda expression to stay serializable with Newtonsoft.Json
    /// </summary>
    public class ApplicationSerializer : ISerializer
    {
        public string FilePath => SaveManager.PlatformFolderPath + "/" + ApplicationFileName;

        public const string ApplicationFileName = "ApplicationSave.txt";

        /// <summary>
        /// Returns true if the application save file exists in the platform folder
        /// </summary>
        public bool IsFileExists()
        {
            // The folder is checked first, so a missing platform folder returns false without
            // probing the file.
            if (!SaveManager.IsPlatformDirectoryExists())
            {
                return false;
            }

            return File.Exists(FilePath);
        }

        /// <summary>
        /// Left empty, so a corrupt application file raises no event here, unlike the run
        /// serializer.
        /// </summary>
        public void TriggerLoadCorruption() { }

        public ISerializedData DeserializeObject(string serializedJson)
        {
            return JsonConvert.DeserializeObject<ApplicationSerialized>(serializedJson);
        }

        /// <summary>
        /// Always reports success. Any exception thrown by Deserialize passes to the caller rather
        /// than becoming a false result.
        /// </summary>
        public bool TryDeserialize(ISerializedData serializedData)
        {
            Deserialize(serializedData);
            return true;
        }

        /// <summary>
        /// Deserialize an ApplicationSerialized to initialize the application managers.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            // If the data is null or not an ApplicationSerialized, the null-conditional reads
            // below pass null to each of the three managers instead of failing here.
            ApplicationSerialized applicationSerialized = serializedData as ApplicationSerialized;

            TPSingleton<MetaUnlockManager>.Instance.Init(applicationSerialized?.MetaUnlockManagerSerialized);
            TPSingleton<AchievementManager>.Instance.InitGlobalAchievements(applicationSerialized?.GlobalAchievementsOwnerSerialized);
            TPSingleton<RunSettingsManager>.Instance.Init(applicationSerialized?.RunSettingsManagerSerialized);
        }

        public void BeforeSerialize() { }

        public ISerializedData Serialize()
        {
            ApplicationSerialized applicationSerialized = new ApplicationSerialized()
            {
                MetaUnlockManagerSerialized = TPSingleton<MetaUnlockManager>.Instance.Serialize() as MetaUnlockManager.MetaUnlockManagerSerialized,
                GlobalAchievementsOwnerSerialized = TPSingleton<AchievementManager>.Instance.GlobalSerialize() as AchievementsOwner.AchievementsOwnerSerialized,
                RunSettingsManagerSerialized = TPSingleton<RunSettingsManager>.Instance.Serialize() as RunSettingsManager.RunSettingsManagerSerialized,
                VersionString = TPGameVersion.__GetGameVersion.Invoke()
            };
            return applicationSerialized;
        }

        public class ApplicationSerialized : ISerializedData
        {
            public MetaUnlockManager.MetaUnlockManagerSerialized MetaUnlockManagerSerialized { get; set; }
            public AchievementsOwner.AchievementsOwnerSerialized GlobalAchievementsOwnerSerialized { get; set; }
            public RunSettingsManager.RunSettingsManagerSerialized RunSettingsManagerSerialized { get; set; }
            public string VersionString { get; set; }
        }
    }
}
