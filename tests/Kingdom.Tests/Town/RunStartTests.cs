using Kingdom.Application.Generic;
using Kingdom.Application.Save;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// A run as the program joins it: from the main menu the scene loader loads the town scene and
    /// initialises the run's managers (TownManager.Init building each owner from its template of the
    /// smallest town), time runs, and the run saves and loads back through the SaveManager.
    /// </summary>
    public class RunStartTests : Kingdom.Tests.Application.SaveFolderTest
    {
        public override void Dispose()
        {
            RunStart.Leave();
            base.Dispose();
            // The next test starts, as the game does, on the main menu scene.
            SceneManager.LoadScene(0, LoadSceneMode.Single);
        }

        /// <summary>The date, the living villagers (age) and the gold.</summary>
        static string Run()
        {
            TownManager town = TownManager.Instance;
            string villagers = string.Join(", ", town.VillagerOwner.LivingVillagers.Select(villager => $"{villager.Id} ({villager.Identity.PhysicalIdentity.PhysicalAging.Age})"));
            return $"{TimeManager.Instance.CurrentDate:d MMMM yyyy}: {villagers}; {town.ResourcesOwner.GetResourceById("Gold").CurrentValue} gold";
        }

        [Fact]
        public void ANewRunStartsLivesThroughAYearAndComesBackFromItsSave()
        {
            SceneLoader loader = RunStart.Menu();

            loader.StartRestartRun();
            World.Step(3);

            Assert.False(loader.IsLoading);
            Assert.True(loader.IsTownViewActive() && SaveManager.Instance.RunSerializer.IsFileExists());
            Assert.Matches(@"^1 January 1001: \w+ \(20\), \w+ \(20\); 0 gold$", Run());

            // A year on, each villager has had a birthday (two, born early in the year) and its class has produced 5 gold a month.
            TimeManager.Instance.Play();
            World.Step(650);
            TimeManager.Instance.Play(false);
            Assert.Matches(@"^5 February 1002: \w+ \(2[12]\), \w+ \(2[12]\); 130 gold$", Run());

            string saved = Run();
            Kingdom.Run.Villager.VillagersOwner villagers = TownManager.Instance.VillagerOwner;
            SaveManager.Instance.Save(SaveManager.Instance.RunSerializer);
            Assert.True(SaveManager.Instance.TryLoad(SaveManager.Instance.RunSerializer));
            Assert.True(loader.IsLoading);
            World.Step(60);

            Assert.False(loader.IsLoading);
            Assert.NotSame(villagers, TownManager.Instance.VillagerOwner);
            Assert.Equal(saved, Run());
        }

        [Fact]
        public void ThePausePlayAndChangeViewActionsPlayAndPauseTheRunAndSwitchItsView()
        {
            SceneLoader loader = RunStart.Menu();
            loader.StartRestartRun();
            World.Step(3);
            // As a key bound to the action would, through the Input System.
            void Perform(string action) => World.Get<UnityEngine.InputSystem.InputActionReference>(Kingdom.Application.Input.InputActionManager.Instance, action).action.Perform();

            Perform("pausePlaySpeedAction");
            Assert.False(TimeManager.Instance.AvailableSpeedsList.IsPaused);
            Perform("pausePlaySpeedAction");
            Assert.True(TimeManager.Instance.AvailableSpeedsList.IsPaused);

            Perform("changeViewAction");
            Assert.True(loader.IsRoadViewActive());
            Perform("changeViewAction");
            Assert.True(loader.IsTownViewActive());
        }

        [Fact]
        public void ARunSaveThatFailsToLoadIsPutAsideAndItsPopupLeadsBackToTheMenu()
        {
            SceneLoader loader = RunStart.Menu();
            // A save of this version that holds no run.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new RunSerializer.RunSerialized
            {
                ApplicationVersionSerialized = (Kingdom.Application.ApplicationVersionConfig.ApplicationVersionSerialized)SettingsLinker.Instance.ApplicationVersionConfig.Serialize(),
            });
            System.IO.Directory.CreateDirectory(SaveManager.PlatformFolderPath);
            using (var file = System.IO.File.Create(SaveManager.Instance.RunSerializer.FilePath))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, json);
            bool? menuLoaded = null;
            loader.OnMainMenuLoaded += loaded => menuLoaded = loaded;

            Assert.True(SaveManager.Instance.TryLoad(SaveManager.Instance.RunSerializer));
            World.Step(60);

            var popup = UIApplicationLinker.Instance.ConfirmationPopup;
            Assert.True(popup.IsOpened);
            Assert.Equal("Loading_ConfirmationPopup_LoadingError_Title", World.Get<TMPro.TextMeshProUGUI>(popup, "titleText").text);
            Assert.False(SaveManager.Instance.RunSerializer.IsFileExists());
            Assert.True(System.IO.File.Exists(SaveManager.BackupFolderPath + "/RunSave_1.txt"));

            popup.OnConfirmClick();
            World.Step(2);

            Assert.True(loader.IsMainMenuActive() && menuLoaded == true && !loader.IsLoading);
        }
    }
}
