using Kingdom.Application.Generic;
using Kingdom.Application.Input;
using Kingdom.Application.MetaUnlock;
using TPLib;
using TPLib.Debugging;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Kingdom.Tests.Start
{
    /// <summary>
    /// The game's start (Program.Boot, as `dotnet run --project src` does it) and its developer console.
    /// </summary>
    public class StartTests : WorldTest
    {
        // The start and the console change these for the whole process: they are put back after each test.
        readonly Func<string> gameVersion = TPGameVersion.__GetGameVersion;
        readonly Resolution[] screenResolutions = Screen.resolutions;
        readonly (int width, int height) screenSize = (Screen.width, Screen.height);

        public override void Dispose()
        {
            TPGameVersion.__GetGameVersion = gameVersion;
            Screen.resolutions = screenResolutions;
            Screen.SetResolution(screenSize.width, screenSize.height, Screen.fullScreenMode);
            base.Dispose();
        }

        [Fact]
        public void TheStartReachesTheMainMenu()
        {
            SceneLoader sceneLoader = Program.Boot();
            bool? mainMenuLoaded = null;
            sceneLoader.OnMainMenuLoaded += isLoaded => mainMenuLoaded = isLoaded;

            World.Step();

            Assert.True(mainMenuLoaded);
            // SceneLoader.Awake ran to its end: the meta unlocks are set up, from the save or by default.
            Assert.NotNull(MetaUnlockManager.Instance.MetaUnlock);
            Assert.Equal("Menu", World.Get<PlayerInput>(InputMapManager.Instance, "playerInput").currentActionMap.name);
        }

        [Fact]
        public void ATypedLineRunsTheGamesCommandWithItsArgumentConvertedBeforeAndAfterAFullSceneLoad()
        {
            SceneLoader sceneLoader = Program.Boot();
            World.Step();
            DebugManager console = DebugManager.Instance;
            Screen.resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };

            Assert.True(console.ExecuteCommand("OptionChangeResolution 1280x720"));
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            // The game's StringToResolutionIdConverter accepts only the screen's resolutions.
            Assert.False(console.ExecuteCommand("OptionChangeResolution 800x600"));
            Assert.Equal(1280, Screen.width);

            // Back to the main menu, a full scene load: the console Program.Main types into is still there.
            sceneLoader.GoBackToMainMenu();
            World.Step();
            Assert.True(DebugManager.Instance.ExecuteCommand("OptionChangeResolution 1920x1080"));
        }

        [Fact]
        public void TheCreditsShowFromTheMainMenuAndTheirCancelActionLeadsBack()
        {
            SceneLoader sceneLoader = Program.Boot();
            World.Step();

            sceneLoader.LoadCreditsView();
            World.Step();
            // The credits scene's view, woken as the scene loads: it shows, the credits being the loader's view, and listens to the cancel action.
            GameObject credits = new GameObject("Credits");
            credits.SetActive(false);
            Kingdom.Tests.Application.AppWorld.Add<CreditsView>("viewObjects", credits);
            Assert.True(sceneLoader.IsCreditsViewActive() && credits.activeSelf);

            World.Get<InputActionReference>(InputActionManager.Instance, "creditsCancelAction").action.Perform();
            World.Step();

            Assert.True(sceneLoader.IsMainMenuActive());
        }
    }
}
