/*
 * Checks the option settings through the panels and static helpers that the option popup uses. The
 * first test sets the volumes, tutorial switch, display mode, vsync and resolution, saves the
 * option file and changes all of them; loading must then bring the saved values back. The second
 * test feeds a resolution list with a duplicate to the graphics panel and reads its dropdowns and
 * toggle. The third steps the language panel through a two-language table. Screen, quality and
 * localizer state are global, so each test records them first and restores them in a finally
 * block, even when an assertion fails.
 */
using System.Collections.Generic;
using Kingdom.Application;
using Kingdom.Application.Generic.SelectIndexPanel;
using Kingdom.Application.Generic.Sound;
using Kingdom.Application.Option;
using Kingdom.Application.Option.OptionPopup;
using Kingdom.Application.Save;
using Kingdom.Application.Tutorial;
using Kingdom.Run.Timing;
using Kingdom.Run.Tutorial;
using TMPro;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The options: volumes set from the option popup's sliders, the display settings and the
    /// tutorial switch kept in the option save, the language picked in the option popup.
    /// </summary>
    public class OptionTests : SaveFolderTest
    {
        [Fact]
        public void TheOptionSaveKeepsTheVolumesTheDisplayAndTheTutorialSwitch()
        {
            (FullScreenMode mode, int width, int height, int vSync) screen = (Screen.fullScreenMode, Screen.width, Screen.height, QualitySettings.vSyncCount);
            try
            {
                // The sound, tutorial and time managers exist before the save manager is
                // initialised, because the option save stores their values and loads back into
                // them.
                SoundManager sound = AppWorld.Add<SoundManager>();
                TutorialSettings tutorial = AppWorld.Asset<TutorialSettings>();
                tutorial.Init();
                AppWorld.Add<TutorialManager>("refTutorialSettings", tutorial);
                AppWorld.Add<TimeManager>();
                SaveManager saveManager = AppWorld.Add<SaveManager>();
                saveManager.Init();
                Slider musicSlider = new GameObject("Music").AddComponent<Slider>();
                // With a maximum of 10, the slider value 3 is expected to give a music volume of
                // 0.3.
                musicSlider.maxValue = 10;
                OptionAudioPanel audioPanel = AppWorld.Add<OptionAudioPanel>("musicSlider", musicSlider);

                audioPanel.OnMusicVolumeSliderValueChanged(3);
                tutorial.ChangeTutorialEnabled(false);
                // Display mode index 1 is the one later read back as FullScreenMode.Windowed.
                OptionSettings.ChangeDisplayMode(1);
                OptionSettings.ChangeVSync(true);
                OptionSettings.ChangeResolution(1280, 720);
                // Only the option file is saved here. The changes below come after the save, so
                // the load must overwrite them.
                saveManager.Save(saveManager.OptionSerializer);

                sound.ChangeMusicVolume(1);
                tutorial.ChangeTutorialEnabled(true);
                OptionSettings.ChangeDisplayMode(2);
                OptionSettings.ChangeVSync(false);
                OptionSettings.ChangeResolution(800, 600);

                // Each value below matches the state before the save, not the changes made after
                // it.
                Assert.True(saveManager.TryLoad(saveManager.OptionSerializer));
                Assert.Equal(0.3f, sound.MusicVolume, 4);
                Assert.False(tutorial.IsTutorialEnabled);
                Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
                Assert.True(OptionSettings.GetCurrentVSyncEnable());
                Assert.Equal((1280, 720), (Screen.width, Screen.height));
            }
            finally
            {
                Screen.SetResolution(screen.width, screen.height, screen.mode);
                QualitySettings.vSyncCount = screen.vSync;
            }
        }

        [Fact]
        public void TheGraphicsPanelListsEachScreenSizeOnceAndShowsTheCurrentSettings()
        {
            (Resolution[] resolutions, FullScreenMode mode, int width, int height, int vSync) screen = (Screen.resolutions, Screen.fullScreenMode, Screen.width, Screen.height, QualitySettings.vSyncCount);
            try
            {
                // Three entries with 1920 x 1080 listed twice; the panel is expected to keep one
                // entry per size.
                Screen.resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 }, new Resolution { width = 1920, height = 1080 } };
                OptionSettings.ChangeDisplayMode(1);
                OptionSettings.ChangeResolution(1920, 1080);
                OptionSettings.ChangeVSync(false);
                TMP_Dropdown modes = new GameObject("Modes").AddComponent<TMP_Dropdown>(), sizes = new GameObject("Sizes").AddComponent<TMP_Dropdown>();
                Toggle vSync = new GameObject("VSync").AddComponent<Toggle>();
                // The toggle starts on so the refresh can be seen turning it off to match the
                // vsync set above.
                vSync.isOn = true;
                OptionPopupResolutions resolutions = AppWorld.Add<OptionPopupResolutions>("dropdown", sizes);
                OptionGraphicsPanel panel = AppWorld.Add<OptionGraphicsPanel>(
                    "optionPopupDisplayMode", AppWorld.Add<OptionPopupDisplayMode>("dropdown", modes, "windowedLocaKey", "Option_Windowed"),
                    "optionPopupResolutions", resolutions, "optionPopupVSync", AppWorld.Add<OptionPopupVSync>("vSyncToggle", vSync));

                panel.Refresh();

                Assert.Equal(new[] { "1280 x 720", "1920 x 1080" }, World.Get<List<string>>(sizes, "m_Options"));
                // The current 1920 x 1080 is the second unique size, so its index is 1.
                Assert.Equal(1, sizes.value);
                // The windowed entry is listed under its localization key at index 1, and the mode
                // dropdown selects it because windowed mode was set.
                Assert.Equal(("Option_Windowed", 1), (World.Get<List<string>>(modes, "m_Options")[1], modes.value));
                Assert.False(vSync.isOn);
                // Picking the first size applies 1280 x 720 and keeps windowed mode.
                resolutions.OnDropdownValueChanged(0);
                Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
            }
            finally
            {
                Screen.resolutions = screen.resolutions;
                Screen.SetResolution(screen.width, screen.height, screen.mode);
                QualitySettings.vSyncCount = screen.vSync;
            }
        }

        [Fact]
        public void TheLanguagePanelSwitchesTheLocalizersLanguage()
        {
            // The localizer's language is static, so it is restored in the finally block.
            string language = Localizer.language;
            try
            {
                Localizer.language = "English";
                var settings = AppWorld.Asset<LocalisationSettings>("languageNames", new Dictionary<string, string> { ["English"] = "English", ["French"] = "Français" });
                // An empty dot array gives the select display no dots to draw.
                SelectIndexDisplay display = AppWorld.Add<SelectIndexDisplay>("dots", new SelectIndexDotDisplay[0]);
                TextMeshProUGUI text = new GameObject("Selected").AddComponent<TextMeshProUGUI>();
                OptionLanguagePanel panel = AppWorld.Add<OptionLanguagePanel>("localisationSettings", settings, "choiceIndexDisplay", display, "selectedItemText", text);
                // One step lets the panel pick up the current language, English, as index 0.
                World.Step();
                Assert.Equal(0, panel.CurrentItemIndex);

                display.OnNextArrowButtonClick();

                Assert.Equal("French", Localizer.language);
                Assert.Equal("Français", text.text);
                // With only two languages, another next click stays at the last index instead of
                // wrapping round.
                display.OnNextArrowButtonClick();
                Assert.Equal(1, panel.CurrentItemIndex);
            }
            finally
            {
                Localizer.language = language;
            }
        }
    }
}
