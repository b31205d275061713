/*
 * Builds a tutorial manager with one two-entry sequence started by the game-start trigger, plus a
 * box displayer with one box prefab. It also creates the clock and town view that the sequence's
 * focus relies on. The test raises the run start and then the confirm input events, reading the
 * texts of the box that appears under the boxes parent. After each step it looks the box up again,
 * and it checks that the sequence completes and the box hides on the last confirm.
 */
using System.Reflection;
using Kingdom.Application.Input;
using Kingdom.Application.Tutorial;
using Kingdom.Run.Tutorial;
using Kingdom.Run.Tutorial.Display;
using Kingdom.Run.Tutorial.SequenceFocus;
using Kingdom.Run.Tutorial.SequenceTrigger;
using Kingdom.Tests.Villager;
using TMPro;
using TPLib.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The tutorial boxes: a box of the entry's type, made from its prefab, shows the entry the
    /// sequence is on with its place in the sequence, and the player's confirm moves it on.
    /// </summary>
    public class TutorialDisplayTests : WorldTest
    {
        /// <summary>
        /// The box's five text fields. Their order matches the strings asserted when the first
        /// entry shows.
        /// </summary>
        static readonly string[] Texts = { "titleText", "descriptionText", "sequenceProgressText", "clickToSkipSequenceText", "clickToContinueText" };

        /// <summary>
        /// Loaded keeps the prefab inactive while every serialized reference is filled, so the box
        /// wakes with them set.
        /// </summary>
        static TutorialBox BoxPrefab() => TownWorld.Loaded<TutorialBox>(box =>
        {
            World.Set(box, "rootRectTransform", box.gameObject.AddComponent<RectTransform>());
            World.Set(box, "canvasGroup", box.gameObject.AddComponent<CanvasGroup>());
            World.Set(box, "followElement", box.gameObject.AddComponent<DirectedFollowElement>());
            World.Set(box, "arrowsCanvasGroup", TownWorld.Child<CanvasGroup>(box, "Arrows"));
            World.Set(box, "skipSequenceInputActionReference", InputActionReference.Create(new InputAction()));
            foreach (string text in Texts)
                World.Set(box, text, TownWorld.Child<TextMeshProUGUI>(box, text));
        });

        /// <summary>The input manager of the scene, each of its actions bound to nothing.</summary>
        static TutorialEntry Entry(string id, TutorialBoxType type)
        {
            // Only the title key is set here. The description the box shows,
            // Tutorial_Entry_Description_Hello, is expected to be built from the entry's id.
            TutorialEntry entry = World.Set(World.Set(ScriptableObject.CreateInstance<TutorialEntry>(), "id", id), "titleTextKey", "Title_" + id);
            World.Set(entry, "tutorialBoxType", type);
            World.Set(entry, "tutorialBoxAnchor", ScriptableObject.CreateInstance<TutorialEntryAnchor>());
            // World.Set returns the object it filled, so the finished entry is returned.
            return World.Set(entry, "tutorialBoxSettings", ScriptableObject.CreateInstance<TutorialBoxSettings>());
        }

        [Fact]
        public void A_box_shows_the_current_entry_and_its_place_and_confirming_shows_the_next_until_the_sequence_ends()
        {
            // The clock and the town view have to exist before the manager initializes, because
            // the sequence's focus is on the town view.
            TownWorld.Time();
            TownWorld.View();
            InputActionManager input = TownWorld.Input();
            TutorialBoxType type = World.Set(ScriptableObject.CreateInstance<TutorialBoxType>(), "id", "Center");
            TutorialSequence welcome = World.Set(ScriptableObject.CreateInstance<TutorialSequence>(), "id", "Welcome");
            World.Set(welcome, "priority", 100);
            World.Set(welcome, "focus", new TutorialTownViewFocus());
            World.Set(welcome, "trigger", new TutorialGameStartedTrigger());
            World.Set(welcome, "entries", new[] { Entry("Hello", type), Entry("Map", type) });
            TutorialSettings settings = ScriptableObject.CreateInstance<TutorialSettings>();
            // The settings are switched on before the manager reads them through
            // refTutorialSettings.
            settings.ChangeTutorialEnabled(true);
            TutorialManager tutorial = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            World.Set(tutorial, "refTutorialSettings", settings);
            World.Set(tutorial, "anchorItems", World.Set(ScriptableObject.CreateInstance<TutorialEntryAnchorItems>(), "items", new TutorialEntryAnchor[0]));
            World.Set(tutorial, "refTutorialSequencesOwner", World.Set(ScriptableObject.CreateInstance<TutorialSequencesOwner>(), "refSequences", new[] { welcome }));
            tutorial.Init();
            RectTransform boxes = new GameObject("Boxes").AddComponent<RectTransform>();
            TutorialBoxAndTypes prefab = World.Set(World.Set(new TutorialBoxAndTypes(), "tutorialBoxType", type), "tutorialBox", BoxPrefab());
            // The displayer is told which prefab to use for each box type and where to parent the
            // boxes it shows.
            TownWorld.Loaded<TutorialBoxDisplayer>(displayer => World.Set(World.Set(displayer, "refTutorialBoxes", new List<TutorialBoxAndTypes> { prefab }), "tutorialBoxesParent", boxes));
            // This step runs before the run starts, so no box is expected yet.
            World.Step();

            // StartRun raises the loader's OnRunStarted, which is what the game-start trigger
            // waits for. One more step then lets the box appear.
            TownWorld.StartRun();
            World.Step();

            TutorialBox box = Assert.Single(boxes.GetComponentsInChildren<TutorialBox>());
            string Shown(string text) => World.Get<TextMeshProUGUI>(box, text).text;
            Assert.True(box.Displayed);
            // The progress text counts the current entry against the entries in the sequence, here
            // 1 of 2.
            Assert.Equal(new[] { "Title_Hello", "Tutorial_Entry_Description_Hello", "1/2", "TutorialBox_SkipSequence", "TutorialBox_ClickToContinue" }, Texts.Select(Shown));
            Assert.Equal(1f, World.Get<CanvasGroup>(box, "canvasGroup").alpha);

            // A press released without having started while the box showed does nothing.
            Folk.Raise(input, "OnConfirmPerformed");
            Assert.Equal("Hello", box.LinkedEntry.Id);

            // A confirm only counts when it starts and is performed while the box is showing.
            Folk.Raise(input, "OnConfirmStarted");
            Folk.Raise(input, "OnConfirmPerformed");
            // After the step, the box is fetched from the parent again instead of reusing the old
            // reference.
            World.Step();
            box = Assert.Single(boxes.GetComponentsInChildren<TutorialBox>());
            Assert.Equal("Map", box.LinkedEntry.Id);
            // On the last entry, the progress reads 2/2 and the continue prompt becomes the close
            // prompt.
            Assert.Equal(new[] { "Title_Map", "2/2", "TutorialBox_ClickToClose" }, new[] { "titleText", "sequenceProgressText", "clickToContinueText" }.Select(Shown));

            Folk.Raise(input, "OnConfirmStarted");
            Folk.Raise(input, "OnConfirmPerformed");
            // No step is needed here: the sequence completes and the box is hidden and deactivated
            // within the confirm itself.
            Assert.Equal(SequenceState.Complete, welcome.CurrentState);
            Assert.False(box.Displayed);
            Assert.False(box.gameObject.activeSelf);
        }
    }
}
