/*
 * Starts the main menu as the game does, either by booting the program or through RunStart so that
 * a run can begin. It adds the popups, raycaster and logos the menu needs, then drives the splash
 * and the Continue and New Run handlers. A run save is faked on disk when a test needs one: plain
 * text for a corrupt save, or a JSON string written with BinaryFormatter for a loadable one. After
 * each test the run start is left and scene 0 is reloaded. A second class checks that the run
 * settings popup's duration selector and system boxes write into the main menu's run settings.
 */
using System.IO;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Input;
using Kingdom.Application.Option.OptionPopup;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Save;
using Kingdom.Menu.MainMenu;
using Kingdom.Run.Timing;
using Kingdom.Run.Tutorial;
using Kingdom.Tests.Town;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The main menu's buttons, on the main menu scene as the game starts it.
    /// </summary>
    public class MainMenuTests : SaveFolderTest
    {
        /// <summary>
        /// Menu sets these and the tests read them: the confirmation the menu opens, the raycaster
        /// that takes its clicks and the Continue button's object.
        /// </summary>
        ConfirmationPopup confirmation;
        GraphicRaycaster raycaster;
        GameObject continueButton;

        public override void Dispose()
        {
            // The run start is left before the base cleanup. Scene 0 is then loaded in Single
            // mode, which replaces every loaded scene, including any town a test reached.
            RunStart.Leave();
            base.Dispose();
            SceneManager.LoadScene(0, LoadSceneMode.Single);
        }

        /// <summary>
        /// The main menu as the game starts it; a run can start from it when its town manager holds
        /// the smallest town.
        /// </summary>
        MainMenu Menu(bool hasRunSave, bool runCanStart = false)
        {
            if (runCanStart)
                RunStart.Menu();
            else
            {
                Kingdom.Program.Boot();
                World.Step();
            }
            if (hasRunSave)
            {
                Directory.CreateDirectory(SaveManager.PlatformFolderPath);
                // Any file at the run save path counts as a save for the menu. This text cannot be
                // read back as one, so the Continue test treats it as a corrupt save.
                File.WriteAllText(SaveManager.Instance.RunSerializer.FilePath, "not a save");
            }
            confirmation = GenericUITests.Confirmation("ConfirmationPopup");
            OptionPopup options = AppWorld.Add<OptionPopup>("rectTransform", new GameObject("Options").AddComponent<RectTransform>());
            // Links the confirmation popup built above, whose title the tests read through Title.
            AppWorld.Add<UIApplicationLinker>("confirmationPopup", confirmation, "optionPopup", options);
            GameObject settingsPopup = new GameObject("RunSettingsPopup");
            // The settings popup's object is inactive, so the popup component added on it does not
            // wake here.
            settingsPopup.SetActive(false);
            raycaster = new GameObject("Canvas").AddComponent<GraphicRaycaster>();
            continueButton = new GameObject("Continue");
            return AppWorld.Add<MainMenu>("mainMenuRaycaster", raycaster, "continueGameObject", continueButton,
                "runSettingsPopup", settingsPopup.AddComponent<MainMenuRunSettingsPopup>(),
                "normalLogo", new GameObject("Logo").AddComponent<Image>(), "supporterLogo", new GameObject("SupporterLogo").AddComponent<Image>(),
                "transHolderSplash", new GameObject("Splash").transform, "transHolderMainMenu", new GameObject("Menu").transform,
                "imageSolrotixLogo", new GameObject("StudioLogo").AddComponent<Image>(), "imageFmodLogo", new GameObject("FmodLogo").AddComponent<Image>(),
                "fadeLogoTime", 0.1f);
        }

        /// <summary>
        /// The popup shows localization keys unchanged, so titles are compared with keys.
        /// </summary>
        string Title => World.Get<TextMeshProUGUI>(confirmation, "titleText").text;

        [Fact]
        public void TheFirstVisitPlaysTheSplashBeforeTheMenuTakesClicks()
        {
            MainMenu menu = Menu(false);
            World.Step();
            // One step after start the splash runs: the menu takes no clicks and input uses the
            // Splash action map.
            Assert.False(raycaster.enabled);
            Assert.Equal("Splash", World.Get<PlayerInput>(InputMapManager.Instance, "playerInput").currentActionMap.name);
            Assert.True(SceneLoader.Instance.HasShowedSplashScreen);
            Assert.True(normalLogoShown(menu));

            // With fadeLogoTime 0.1, 30 more steps end the splash; after that clicks and the Menu
            // action map are back.
            World.Step(30);

            Assert.True(raycaster.enabled);
            Assert.Equal("Menu", World.Get<PlayerInput>(InputMapManager.Instance, "playerInput").currentActionMap.name);
        }

        static bool normalLogoShown(MainMenu menu) => World.Get<Image>(menu, "normalLogo").enabled && !World.Get<Image>(menu, "supporterLogo").enabled;

        [Fact]
        public void ACorruptRunSaveOffersANewRunWhichStartsWithTheMenusDurationAndTutorialChoice()
        {
            MainMenu menu = Menu(true, runCanStart: true);
            // As the time manager of the scene: the run lasts the duration chosen in the menu.
            World.Set(TimeManager.Instance, "overrideDurationWithRunSettings", true);
            // Visible because Menu wrote a file at the run save path.
            Assert.True(continueButton.activeSelf);

            menu.OnContinueClick();

            Assert.True(confirmation.IsOpened);
            Assert.Equal("Loading_ConfirmationPopup_Corruption_Title", Title);
            // A second click while the corruption popup is open must not open another, so the
            // stack holds a single popup.
            menu.OnContinueClick();
            Assert.Single(Popup.OpenedPopup);
            var run = new RunData();
            // The menu's choice, a long duration and the customized preset, is what the new run
            // must start with.
            RunSettingsManager.Instance.MainMenuRunSettings.ChangeRunDuration(run.longRun);
            RunSettingsManager.Instance.MainMenuRunSettings.ChangeRunPreset(run.customized);
            // The tutorial's one sequence, enabled by default; the menu's toggle chooses not to play the tutorial.
            TutorialSequence welcome = RunStart.Asset<TutorialSequence>("id", "Welcome");
            World.Set(TutorialManager.Instance, "refTutorialSequencesOwner", RunStart.Asset<TutorialSequencesOwner>("refSequences", new[] { welcome }));
            // A false value from the toggle means the tutorial is skipped, so the Welcome sequence
            // must stay at None.
            new GameObject("PlayTutorial").AddComponent<RunSettingsPlayTutorialToggle>().OnToggleValueChanged(false);

            confirmation.OnConfirmClick();

            // Confirming starts loading at once, blocks menu clicks and writes the application
            // save file, all before any step.
            Assert.True(SceneLoader.Instance.IsLoading);
            Assert.False(raycaster.enabled);
            Assert.True(SaveManager.Instance.ApplicationSerializer.IsFileExists());
            World.Step(60);

            Assert.True(SceneLoader.Instance.IsTownViewActive() && !SceneLoader.Instance.IsLoading);
            Assert.Same(run.longRun, RunSettingsManager.Instance.RunSettings.RunDuration);
            // The end date is 1 January of year 1001 plus the long run's MaxDuration; a
            // MaxDuration of 10 would give 1 January 1011.
            Assert.Equal(new System.DateTime(1001 + run.longRun.MaxDuration, 1, 1), TimeManager.Instance.EndDate);
            Assert.Equal(SequenceState.None, welcome.CurrentState);
        }

        [Fact]
        public void ContinueLoadsACompatibleRunSaveAndRestartsTheRunWithIt()
        {
            MainMenu menu = Menu(false);
            World.Set(SettingsLinker.Instance, "saveSettings", AppWorld.Asset<SaveSettings>());
            World.Set(SettingsLinker.Instance, "latestSupportedVersionConfig", AppWorld.Version(1, 0, 0, 0));
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new RunSerializer.RunSerialized
            {
                ApplicationVersionSerialized = (Kingdom.Application.ApplicationVersionConfig.ApplicationVersionSerialized)AppWorld.Version(1, 2, 0, 0).Serialize(),
            });
            Directory.CreateDirectory(SaveManager.PlatformFolderPath);
            // The run file holds the JSON text as one string object written by BinaryFormatter.
            using (FileStream file = File.Create(SaveManager.Instance.RunSerializer.FilePath))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, json);
            bool loading = false;
            SceneLoader.Instance.OnStartLoading += () => loading = true;

            menu.OnContinueClick();

            Assert.True(loading && SceneLoader.Instance.IsLoading);
            Assert.False(raycaster.enabled);
            Assert.Empty(Popup.OpenedPopup);
            // The version read back from the save is "v" followed by its four numbers joined with
            // dots.
            Assert.Equal("v1.2.0.0", SaveManager.Instance.RunSerializer.RunVersionConfig.GetApplicationNumber());
        }

        [Fact]
        public void ANewRunOverAnExistingSaveAsksFirst()
        {
            MainMenu menu = Menu(true);

            menu.OnNewRunClick();

            Assert.True(confirmation.IsOpened);
            Assert.Equal("MainMenu_ConfirmationPopup_Title", Title);
            // With a save present, New Run asks for confirmation first and shows the warning title
            // part.
            Assert.True(World.Get<GameObject>(confirmation, "warningTitlePart").activeSelf);
        }
    }
}

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The main menu's run settings popup: its selectors write the chosen duration and difficulties
    /// into the main menu's run settings.
    /// </summary>
    public class RunSettingsPopupTests : WorldTest
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so every test gets fresh run
        /// assets.
        /// </summary>
        readonly RunData run = new RunData();

        static T Selector<T>(params object[] fields) where T : Kingdom.Application.Generic.SelectIndexPanel.SelectIndexPanel
        {
            // The display is given no dots; the tests use only its arrow handlers.
            var display = AppWorld.Add<Kingdom.Application.Generic.SelectIndexPanel.SelectIndexDisplay>("dots", new Kingdom.Application.Generic.SelectIndexPanel.SelectIndexDotDisplay[0]);
            T selector = AppWorld.Add<T>(fields);
            // These two fields are set after the selector has woken, unlike the fields passed to
            // Add.
            World.Set(selector, "choiceIndexDisplay", display);
            World.Set(selector, "selectedItemText", new GameObject("Text").AddComponent<TextMeshProUGUI>());
            return selector;
        }

        [Fact]
        public void TheDurationSelectorStartsOnTheRunsDurationAndSetsTheMenusChoice()
        {
            RunSettingsManager manager = run.Manager(run.customized, run.hard);
            World.Set(run.longRun, "tooltipTitleTextKey", "Duration_Long");
            RunSettingsDurationPanel panel = Selector<RunSettingsDurationPanel>("availableDurationItems", run.items.RunDurationSettingsItems);
            World.Step();
            // The panel starts on index 0, matching the run's current duration.
            Assert.Equal(0, panel.CurrentItemIndex);

            // The next arrow moves to the long run: the menu's settings take it and the text shows
            // its tooltip title key.
            World.Get<Kingdom.Application.Generic.SelectIndexPanel.SelectIndexDisplay>(panel, "choiceIndexDisplay").OnNextArrowButtonClick();

            Assert.Same(run.longRun, manager.MainMenuRunSettings.RunDuration);
            Assert.Equal("Duration_Long", panel.SelectedItemText.text);
        }

        [Fact]
        public void ASystemBoxSetsTheMenusDifficultyAndCannotBeSelectedOnTheClassicOne()
        {
            RunSettingsManager manager = run.Manager(run.customized, run.hard);
            RunDifficultySettings classic = AppWorld.Asset<RunDifficultySettings>("id", "Classic");
            // classic is registered as the items' classic difficulty, which the box must not allow
            // to be selected.
            World.Set(run.items, "classicDifficulty", classic);
            Button background = new GameObject("Background").AddComponent<Button>();
            RunSettingsSystemBox box = Selector<RunSettingsSystemBox>("refSystem", run.economy,
                "availableDifficultyItems", AppWorld.Asset<RunDifficultySettingsItems>("items", new[] { run.easy, classic, run.hard }),
                "backgroundImg", new GameObject("Image").AddComponent<Image>(), "backgroundButton", background,
                "selectedArrowImg", new GameObject("Arrow").AddComponent<Image>(), "difficultyIconImg", new GameObject("Icon").AddComponent<Image>(),
                "systemTitleText", new GameObject("Title").AddComponent<TextMeshProUGUI>());
            World.Step();
            // The box starts on the menu's hard difficulty, so it is selected and its background
            // button can be clicked.
            Assert.True(box.IsSelected && background.interactable);
            Assert.Same(run.hard, manager.MainMenuRunSettings.GetSystemDifficulty(run.economy));

            // Previous from hard moves to classic, the entry before it in the items.
            World.Get<Kingdom.Application.Generic.SelectIndexPanel.SelectIndexDisplay>(box, "choiceIndexDisplay").OnPreviousArrowButtonClick();

            Assert.Same(classic, manager.MainMenuRunSettings.GetSystemDifficulty(run.economy));
            Assert.False(box.IsSelected || box.CanBeSelected || background.interactable);
            // While classic is chosen, the system button does nothing: the box stays unselected.
            box.OnSystemButtonClick();
            Assert.False(box.IsSelected);
        }
    }
}
