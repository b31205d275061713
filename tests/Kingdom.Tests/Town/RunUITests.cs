/*
 * Checks that the run UI's visibility follows the scene loader's main-menu event and the debug
 * command.
 */
using Kingdom.Application.Generic;
using Kingdom.Run;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Town
{
    public class RunUITests : WorldTest
    {
        [Fact]
        public void The_run_interface_shows_in_a_run_and_hides_on_the_main_menu_or_by_the_debug_command()
        {
            SceneLoader loader = TownWorld.Loader();
            World.Set(loader, "mainMenuSceneIndex", 5);
            GameObject runUI = new GameObject("RunUI");
            runUI.SetActive(false);
            // With the main menu's index set to 5, the displayer shows the run UI that was created
            // inactive.
            TownWorld.Loaded<RunUIDisplayer>(displayer => World.Set(displayer, "runUIGameObject", runUI));
            Assert.True(runUI.activeSelf);

            // The event is invoked through reflection: true hides the UI, false shows it.
            World.Get<Action<bool>>(loader, "OnMainMenuLoaded")(true);
            Assert.False(runUI.activeSelf);
            World.Get<Action<bool>>(loader, "OnMainMenuLoaded")(false);
            Assert.True(runUI.activeSelf);

            // Each call flips the UI's visibility.
            RunUIDisplayer.DBG_UIShowHide();
            Assert.False(runUI.activeSelf);
            RunUIDisplayer.DBG_UIShowHide();
            Assert.True(runUI.activeSelf);
        }
    }
}
