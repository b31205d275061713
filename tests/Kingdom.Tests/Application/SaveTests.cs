/*
 * Each test gets its own save folder: XDG_DATA_HOME is pointed at a fresh temp directory, and
 * Dispose puts the variable back and deletes the directory. The save tests build the main menu
 * managers through AppWorld and then drive the SaveManager's application and run serializers. They
 * check that a save followed by state changes and a load brings the saved state back, and that a
 * save that throws leaves the earlier file loadable. They also check that missing or garbage files
 * load as false, that run backups shift down before a run save, and that an older run version is
 * refused.
 */
using System.IO;
using Framework.Steam;
using Kingdom.Application;
using Kingdom.Application.Generic;
using Kingdom.Application.MetaUnlock;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Save;
using Kingdom.Run.Achievements;
using Kingdom.Run.Timing;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// A test whose persistentDataPath is a folder of its own, emptied afterwards.
    /// </summary>
    public abstract class SaveFolderTest : WorldTest
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance writes to a
        /// folder that no other test shares.
        /// </summary>
        readonly string dataHome = Path.Combine(Path.GetTempPath(), "kingdom-test-app-" + System.Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A field initializer runs before the constructor body replaces the variable, so this
        /// holds the earlier value. If the variable was unset it holds null, and setting null in
        /// Dispose removes the variable again.
        /// </summary>
        readonly string keptDataHome = System.Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        protected SaveFolderTest() => System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);

        public override void Dispose()
        {
            base.Dispose();
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", keptDataHome);
            // A test that never saves leaves no folder, and Directory.Delete throws on a missing
            // one. The recursive flag also removes the save files inside.
            if (Directory.Exists(dataHome))
                Directory.Delete(dataHome, true);
        }
    }

    /// <summary>
    /// The saves (application, run) written by the SaveManager as BinaryFormatter files under
    /// persistentDataPath.
    /// </summary>
    public class SaveTests : SaveFolderTest
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets fresh run settings
        /// items.
        /// </summary>
        readonly RunData run = new RunData();

        /// <summary>The main menu's managers that the application save holds.</summary>
        SaveManager Managers()
        {
            AppWorld.Add<SteamManager>();
            AppWorld.Add<TimeManager>();
            AppWorld.Add<AchievementManager>();
            // MetaUnlockManager gets its MetaUnlock asset before it wakes and is initialised
            // before SaveManager.Init, which comes last.
            AppWorld.Add<MetaUnlockManager>("metaUnlock", AppWorld.Asset<MetaUnlock>()).Init();
            SaveManager saveManager = AppWorld.Add<SaveManager>();
            saveManager.Init();
            return saveManager;
        }

        [Fact]
        public void TheApplicationSaveKeepsTheMetaUnlocksAndRunSettings()
        {
            RunSettingsManager runSettings = run.Manager(run.customized, run.hard);
            SaveManager saveManager = Managers();
            MetaUnlock.Instance.ChangeMetaMoney(7);
            MetaUnlock.Instance.AddUnlockedMetaIndex("Castle");
            runSettings.RunSettings.ChangeRunDuration(run.longRun);
            // After this save the state is changed on purpose: Init puts the meta money back to 0,
            // and the duration and economy difficulty are switched. The load below can pass only
            // by restoring the saved values.
            saveManager.Save(saveManager.ApplicationSerializer);

            MetaUnlockManager.Instance.Init();
            runSettings.RunSettings.ChangeRunDuration(run.shortRun);
            runSettings.RunSettings.ChangeSystemDifficulty(run.economy, run.easy);
            Assert.Equal(0, MetaUnlock.Instance.MetaMoney);

            Assert.True(saveManager.TryLoad(saveManager.ApplicationSerializer));
            Assert.Equal(7, MetaUnlock.Instance.MetaMoney);
            Assert.True(MetaUnlock.Instance.GetUnlockedMetaStatus("Castle"));
            // Assert.Same requires the loaded settings to point back at the same item objects, not
            // at equal copies.
            Assert.Same(run.longRun, runSettings.RunSettings.RunDuration);
            Assert.Same(run.hard, runSettings.RunSettings.GetSystemDifficulty(run.economy));
        }

        [Fact]
        public void AnApplicationSaveThatFailsToSerializeKeepsThePreviousSave()
        {
            run.Manager(run.customized, run.hard);
            SaveManager saveManager = Managers();
            MetaUnlock.Instance.ChangeMetaMoney(7);
            saveManager.Save(saveManager.ApplicationSerializer);

            // With the AchievementManager gone, the next application save throws
            // NullReferenceException, and the earlier file holding 7 must survive it.
            UnityEngine.Object.DestroyImmediate(AchievementManager.Instance.gameObject);
            Assert.Throws<System.NullReferenceException>(() => saveManager.Save(saveManager.ApplicationSerializer));

            // The manager is added back so the load can run, and Init clears the money to 0, so
            // the 7 can only come from the first file.
            AppWorld.Add<AchievementManager>();
            MetaUnlockManager.Instance.Init();
            Assert.True(saveManager.TryLoad(saveManager.ApplicationSerializer));
            Assert.Equal(7, MetaUnlock.Instance.MetaMoney);
        }

        [Fact]
        public void AMissingOrCorruptSaveIsNotLoadedAndACorruptRunSaveIsReported()
        {
            run.Manager(run.customized, run.hard);
            SaveManager saveManager = Managers();
            bool corruption = false;
            saveManager.RunSerializer.OnLoadCorruption += () => corruption = true;

            // No file exists yet, so the load fails without raising OnLoadCorruption.
            Assert.False(saveManager.TryLoad(saveManager.RunSerializer));
            Assert.False(corruption);

            // The folder must exist before the file is written. Plain text is not a readable save,
            // so this load fails and reports corruption.
            Directory.CreateDirectory(SaveManager.PlatformFolderPath);
            File.WriteAllText(saveManager.RunSerializer.FilePath, "not a save");
            Assert.False(saveManager.TryLoad(saveManager.RunSerializer));
            Assert.True(corruption);
        }

        [Fact]
        public void BeforeARunSaveThePreviousSavesMoveDownTheBackupsAndTheOldestIsDropped()
        {
            AppWorld.Settings(null);
            // With at most 2 backups, the three files move like this: current becomes RunSave_1,
            // previous moves to RunSave_2, and oldest is dropped. That leaves the run save itself
            // gone and 2 backup files.
            World.Set(SettingsLinker.Instance.SaveSettings, "maxBackupRunSaveFiles", 2);
            AppWorld.Add<TimeManager>();
            AppWorld.Add<SaveManager>();
            var serializer = new RunSerializer();
            Directory.CreateDirectory(SaveManager.BackupFolderPath);
            File.WriteAllText(serializer.FilePath, "current");
            File.WriteAllText(Path.Combine(SaveManager.BackupFolderPath, "RunSave_1.txt"), "previous");
            File.WriteAllText(Path.Combine(SaveManager.BackupFolderPath, "RunSave_2.txt"), "oldest");

            serializer.BeforeSerialize();

            Assert.False(serializer.IsFileExists());
            Assert.Equal("current", File.ReadAllText(Path.Combine(SaveManager.BackupFolderPath, "RunSave_1.txt")));
            Assert.Equal("previous", File.ReadAllText(Path.Combine(SaveManager.BackupFolderPath, "RunSave_2.txt")));
            Assert.Equal(2, Directory.GetFiles(SaveManager.BackupFolderPath).Length);
        }

        [Theory]
        [InlineData(1, 2, 0, 0, true)]
        [InlineData(1, 1, 9, 9, false)]
        public void ARunSaveOlderThanTheLatestSupportedVersionIsRefused(int release, int major, int minor, int fix, bool loadable)
        {
            AppWorld.Settings(run.items, "latestSupportedVersionConfig", AppWorld.Version(1, 2, 0, 0), "applicationVersionConfig", AppWorld.Version(release, major, minor, fix));
            AppWorld.Add<TimeManager>();
            AppWorld.Add<SaveManager>();
            var serializer = new RunSerializer();
            bool incompatible = false;
            serializer.OnLoadIncompatibility += () => incompatible = true;
            var save = new RunSerializer.RunSerialized
            {
                ApplicationVersionSerialized = (ApplicationVersionConfig.ApplicationVersionSerialized)SettingsLinker.Instance.ApplicationVersionConfig.Serialize(),
            };

            // The save goes through Newtonsoft JSON. DeserializeObject gives null when the save is
            // refused, and only then is OnLoadIncompatibility raised.
            Assert.Equal(loadable, serializer.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(save)) != null);
            Assert.Equal(!loadable, incompatible);
            // The run's version is read from the save whether or not it loads, so the second row
            // prints v1.1.9.9.
            Assert.Equal($"v{release}.{major}.{minor}.{fix}", serializer.RunVersionConfig.GetApplicationNumber());
        }
    }
}
