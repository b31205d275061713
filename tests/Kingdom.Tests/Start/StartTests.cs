using Kingdom.Application.Generic;
using Kingdom.Application.Input;
using Kingdom.Application.MetaUnlock;
using Kingdom.Run.Notification;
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
        readonly bool notificationsEnabled = Notification.AreNotificationEnabled;

        public override void Dispose()
        {
            TPGameVersion.__GetGameVersion = gameVersion;
            Screen.resolutions = screenResolutions;
            Screen.SetResolution(screenSize.width, screenSize.height, Screen.fullScreenMode);
            Notification.AreNotificationEnabled = notificationsEnabled;
            DebugManager.CheatsActivated = false;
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
        public void ATypedLineRunsTheGamesCommandWithItsArgumentConvertedAndCheatsAreRefusedUntilActivated()
        {
            Program.Boot();
            World.Step();
            DebugManager console = DebugManager.Instance;
            Screen.resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };

            Assert.True(console.ExecuteCommand("OptionChangeResolution 1280x720"));
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            // The game's StringToResolutionIdConverter accepts only the screen's resolutions.
            Assert.False(console.ExecuteCommand("OptionChangeResolution 800x600"));
            Assert.Equal(1280, Screen.width);

            Assert.False(console.ExecuteCommand("NotificationToggleEnabled"));
            Assert.Equal(notificationsEnabled, Notification.AreNotificationEnabled);
            Assert.True(console.ExecuteCommand("CheatsActivated 1"));
            Assert.True(console.ExecuteCommand("NotificationToggleEnabled"));
            Assert.Equal(!notificationsEnabled, Notification.AreNotificationEnabled);
        }
    }
}
