/*
 * Saves, rotates and loads the run file. Before each save, BeforeSerialize shifts the current file
 * into a numbered backup chain. Serialize then saves the options file and collects each run
 * manager's record, the encrypted version and the autosave counter into one RunSerialized. On
 * load, DeserializeObject parses the JSON and rejects a save that has no version or is older than
 * the latest supported version, raising OnLoadIncompatibility. TryDeserialize then restarts the
 * run with the data through SceneLoader. A year-change handler subscribed in the constructor
 * autosaves every AutoSaveYearsPeriod years.
 */
using Framework.Save;
using Kingdom.Application.Demo;
using Kingdom.Application.Generic;
using Kingdom.Run.Achievements;
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Tutorial;
using Newtonsoft.Json;
using System;
using System.IO;
using TPLib;
using UnityEngine;
using Kingdom.Run.TrackedData;

namespace Kingdom.Application.Save
{
    /// <summary>
    /// Responsible to serialize the Run save data with its own file name, and to save it into files.
    /// </summary>
    public class RunSerializer : ISerializer
    {
        /// <summary>
        /// Both events start with an empty delegate, so Invoke works with no listener attached.
        /// </summary>
        public event Action OnLoadCorruption = delegate { };
        public event Action OnLoadIncompatibility = delegate { };

        /// <summary>
        /// Version read from the last parsed save. DeserializeObject treats a null value as
        /// incompatible.
        /// </summary>
        public ApplicationVersionConfig RunVersionConfig { get; set; }

        public string FilePath => SaveManager.PlatformFolderPath + "/" + GetFileName(0);

        public const string RunFileNameWithoutExtension = "RunSave";
        public const string RunFileExtension = ".txt";
        /// <summary>
        /// Counts year changes since the last autosave. It is saved with the run and restored on
        /// load, so the period carries on after a reload instead of restarting.
        /// </summary>
        private int autoSaveCount = 0;

        public RunSerializer()
        {
            // Subscribes for the serializer's lifetime, so the TimeManager singleton is needed
            // when this is constructed.
            TPSingleton<TimeManager>.Instance.OnYearChanged += SaveOnYearChanged;
        }

        /// <summary>
        /// Move the current run file to the backup folder, rotating the existing backups.
        /// </summary>
        public void DeleteRunFile()
        {
            // The current file is moved, not deleted; only the oldest backup is removed. Example
            // with MaxBackupRunSaveFiles 3: backup RunSave_3.txt is deleted, RunSave_2 becomes
            // RunSave_3, RunSave_1 becomes RunSave_2, and the platform folder's RunSave.txt
            // becomes backup RunSave_1.
            TPSingleton<SaveManager>.Instance.CheckAndCreateBackupDirectory();

            // The oldest backup gets deleted.
            string pathOfOldestExistingBackup = Path.Combine(SaveManager.BackupFolderPath, GetFileName(TPSingleton<SettingsLinker>.Instance.SaveSettings.MaxBackupRunSaveFiles));
            // The top slot is cleared first because File.Move throws when its target already
            // exists.
            if (File.Exists(pathOfOldestExistingBackup))
            {
                File.Delete(pathOfOldestExistingBackup);
                TPSingleton<SaveManager>.Instance.Log("Deleted the oldest save at " + pathOfOldestExistingBackup);
            }

            // Every other existing save will be move to a more recent backup number.
            for (int i = TPSingleton<SettingsLinker>.Instance.SaveSettings.MaxBackupRunSaveFiles - 1; i >= 0; i--)
            {
                // Counting down moves each file into a slot the previous step has just emptied.
                // Index 0 is the live save in the platform folder; higher indexes sit in the
                // backup folder. Missing files are skipped, which leaves a gap in the chain.
                string pathOfExistingBackup = Path.Combine(i == 0 ? SaveManager.PlatformFolderPath : SaveManager.BackupFolderPath, GetFileName(i));
                if (File.Exists(pathOfExistingBackup))
                {
                    File.Move(pathOfExistingBackup, Path.Combine(SaveManager.BackupFolderPath, GetFileName(i + 1)));
                }
            }

            TPSingleton<SaveManager>.Instance.Log("Rotated the save backups and moved the current save to the backup folder.");
        }

        /// <summary>
        /// Deserialize the version of the save.
        /// </summary>
        public void DeserializeVersion(RunSerialized runSave)
        {
            // A new config instance is created only when the save holds a version record.
            if (runSave.ApplicationVersionSerialized != null)
            {
                RunVersionConfig = ScriptableObject.CreateInstance<ApplicationVersionConfig>();
                RunVersionConfig.Deserialize(runSave.ApplicationVersionSerialized);
            }
        }

        /// <summary>
        /// Returns true if the run file exists in the platform folder
        /// </summary>
        public bool IsFileExists()
        {
            if (!SaveManager.IsPlatformDirectoryExists())
            {
                return false;
            }

            return File.Exists(FilePath);
        }


        public void TriggerLoadCorruption()
        {
            OnLoadCorruption.Invoke();
        }

        public ISerializedData DeserializeObject(string serializedJson)
        {
            RunSerialized runSerialized = JsonConvert.DeserializeObject<RunSerialized>(serializedJson);

            // The version must be read before the check below, which uses RunVersionConfig.
            DeserializeVersion(runSerialized);

            // With error checks disabled, the version check is skipped and any parsed save is
            // returned.
            if (!SaveManager.ErrorCheckDisabled)
            {
                if (RunVersionConfig == null || RunVersionConfig.IsInferior(TPSingleton<SettingsLinker>.Instance.LatestSupportedVersionConfig))
                {
                    TPSingleton<SaveManager>.Instance.LogWarning("Failed to load because the save " + RunVersionConfig?.GetApplicationNumber() + " is less than the latest supported " + TPSingleton<SettingsLinker>.Instance.LatestSupportedVersionConfig.GetApplicationNumber());
                    OnLoadIncompatibility.Invoke();
                    return null;
                }
            }

            return runSerialized;
        }

        public bool TryDeserialize(ISerializedData serializedData)
        {
            // Try to start the Deserialization by restarting the run.
            if (SaveManager.ErrorCheckDisabled)
            {
                // With error checks disabled, the call runs unguarded and exceptions reach the
                // caller; otherwise they are logged and turned into false.
                TPSingleton<SceneLoader>.Instance.StartRestartRun(serializedData as RunSerialized, TPSingleton<SettingsLinker>.Instance.SaveSettings.LoadWaitDelay);
            }
            else
            {
                try
                {
                    TPSingleton<SceneLoader>.Instance.StartRestartRun(serializedData as RunSerialized, TPSingleton<SettingsLinker>.Instance.SaveSettings.LoadWaitDelay);
                }
                catch(Exception ex)
                {
                    TPSingleton<SaveManager>.Instance.LogError($"Failed to SceneLoader.Instance.StartRestartRun: {ex}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Deserialize a RunSerialized to initialize the game managers with the saved data.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            RunSerialized runSerialized = serializedData as RunSerialized;

            // Time must be loaded first because each time move will check for events
            TPSingleton<TimeManager>.Instance.Deserialize(runSerialized.TimeManagerSerialized);

            TPSingleton<NeighbourhoodManager>.Instance.Deserialize(runSerialized.NeighbourhoodManagerSerialized);
            TPSingleton<TownManager>.Instance.Deserialize(runSerialized.TownManagerSerialized);
            TPSingleton<TutorialManager>.Instance.Deserialize(runSerialized.TutorialManagerSerialized);
            TPSingleton<TrackedDataManager>.Instance.Deserialize(runSerialized.TrackedDataManagerSerialized);
            TPSingleton<DemoManager>.Instance.Deserialize(runSerialized.DemoManagerSerialized);
            TPSingleton<AchievementManager>.Instance.RunDeserialize(runSerialized.RunAchievementsOwnerSerialized);

            autoSaveCount = runSerialized.AutoSaveCount;

            // Read again here so that, after this call, RunVersionConfig reflects the run just
            // restored.
            DeserializeVersion(runSerialized);
        }

        public void BeforeSerialize()
        {
            // The current run save is moved to the backup folder before each save.
            DeleteRunFile();
        }

        public ISerializedData Serialize()
        {
            // Save the options along with the run.
            TPSingleton<SaveManager>.Instance.Save(TPSingleton<SaveManager>.Instance.OptionSerializer);

            // The stored version comes from SettingsLinker's ApplicationVersionConfig, not from
            // RunVersionConfig.
            RunSerialized runSerialized = new RunSerialized()
            {
                TimeManagerSerialized = TPSingleton<TimeManager>.Instance.Serialize() as TimeManager.TimeManagerSerialized,
                TownManagerSerialized = TPSingleton<TownManager>.Instance.Serialize() as TownManager.TownManagerSerialized,
                NeighbourhoodManagerSerialized = TPSingleton<NeighbourhoodManager>.Instance.Serialize() as NeighbourhoodManager.NeighbourhoodManagerSerialized,
                TutorialManagerSerialized = TPSingleton<TutorialManager>.Instance.Serialize() as TutorialManager.TutorialManagerSerialized,
                TrackedDataManagerSerialized = TPSingleton<TrackedDataManager>.Instance.Serialize() as TrackedDataManager.TrackedDataManagerSerialized,
                DemoManagerSerialized = TPSingleton<DemoManager>.Instance.Serialize() as DemoManager.DemoManagerSerialized,
                RunAchievementsOwnerSerialized = TPSingleton<AchievementManager>.Instance.RunSerialize() as AchievementsOwner.AchievementsOwnerSerialized,
                ApplicationVersionSerialized = TPSingleton<SettingsLinker>.Instance.ApplicationVersionConfig.Serialize() as ApplicationVersionConfig.ApplicationVersionSerialized,
                AutoSaveCount = autoSaveCount,
                VersionString = TPGameVersion.__GetGameVersion.Invoke()
            };
            return runSerialized;
        }

        private string GetFileName(int rotationIndex)
        {
            // Index 0 gives the live file name with no suffix; any other index n gives
            // RunSave_n.txt, e.g. 2 gives "RunSave_2.txt".
            if (rotationIndex == 0)
            {
                return RunFileNameWithoutExtension + RunFileExtension;
            }
            else
            {
                return RunFileNameWithoutExtension + "_" + (rotationIndex) + RunFileExtension;
            }
        }

        private void SaveOnYearChanged()
        {
            // Example with AutoSaveYearsPeriod 3: the counter goes 1, then 2, then 3 meets the
            // period, resets to 0 and a save follows, giving one autosave every third year change.
            // A period of 0 or 1 saves on every year change.
            autoSaveCount++;
            if (autoSaveCount >= TPSingleton<SettingsLinker>.Instance.SaveSettings.AutoSaveYearsPeriod)
            {
                // The counter is reset before Save, so the autosaved file stores an AutoSaveCount
                // of 0.
                autoSaveCount = 0;
                TPSingleton<SaveManager>.Instance.Log("Auto saving the run this year " + TPSingleton<TimeManager>.Instance.CurrentDate.ToString("d MMMM yyyy") + ".");
                TPSingleton<SaveManager>.Instance.Save(this);
            }
        }

        /// <summary>
        /// The version is stored twice: as encrypted parts for the compatibility check and as
        /// readable VersionString text, which loading does not read.
        /// </summary>
        public class RunSerialized : ISerializedData
        {
            public DemoManager.DemoManagerSerialized DemoManagerSerialized { get; set; }
            public TimeManager.TimeManagerSerialized TimeManagerSerialized { get; set; }
            public TownManager.TownManagerSerialized TownManagerSerialized { get; set; }
            public NeighbourhoodManager.NeighbourhoodManagerSerialized NeighbourhoodManagerSerialized { get; set; }
            public TutorialManager.TutorialManagerSerialized TutorialManagerSerialized { get; set; }
            public TrackedDataManager.TrackedDataManagerSerialized TrackedDataManagerSerialized { get; set; }
            public AchievementsOwner.AchievementsOwnerSerialized RunAchievementsOwnerSerialized { get; set; }

            public ApplicationVersionConfig.ApplicationVersionSerialized ApplicationVersionSerialized { get; set; }

            public int AutoSaveCount { get; set; }
            public string VersionString { get; set; }
        }
    }
}
