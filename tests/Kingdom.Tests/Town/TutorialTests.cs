/*
 * Tests the tutorial by building sequences from ScriptableObjects whose fields are set through
 * World.Set and handing them to a TutorialManager. The constructor builds the clock and the town
 * view that every test shares. Sequences launch when the scene loader's run-started event is
 * raised (TownWorld.StartRun), then advance entry by entry through SetCurrentEntryComplete. The
 * save tests serialize the manager and round-trip it through JSON. They then raise the restart
 * event and call Init(save) before Deserialize(save). The popup tests open and close a
 * confirmation popup to pause and resume a sequence, or to give a trigger its focus back.
 */
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Tutorial;
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using Kingdom.Run.Timing;
using Kingdom.Run.Tutorial;
using Kingdom.Run.Tutorial.Display;
using Kingdom.Run.Tutorial.EntryData;
using Kingdom.Run.Tutorial.SequenceFocus;
using Kingdom.Run.Tutorial.SequenceTrigger;
using Kingdom.Run.Tutorial.TutorialCondition;
using Kingdom.Run.Tutorial.TutorialEffect;
using Kingdom.Tests.Application;
using Kingdom.Tests.Villager;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The tutorial of a run: sequences of entries on the town map, launched by triggers, which
    /// hold time while they run.
    /// </summary>
    public class TutorialTests : WorldTest
    {
        /// <summary>
        /// The clock the tests check: while a sequence runs, they expect it locked and its speeds
        /// paused.
        /// </summary>
        private readonly TimeManager time;

        /// <summary>
        /// Time() also builds the UILinker, and uses one year at a single speed of 24 hours a
        /// second. View() makes sure the scene loader exists, so StartRun has events to raise.
        /// </summary>
        public TutorialTests()
        {
            time = TownWorld.Time();
            TownWorld.View();
        }

        /// <summary>
        /// An entry carries only its id and a fresh, default box settings object.
        /// </summary>
        private static TutorialEntry Entry(string id)
        {
            TutorialEntry entry = World.Set(ScriptableObject.CreateInstance<TutorialEntry>(), "id", id);
            return World.Set(entry, "tutorialBoxSettings", ScriptableObject.CreateInstance<TutorialBoxSettings>());
        }

        /// <summary>
        /// The priority settles which of two launched sequences runs: in the second test, 200 runs
        /// and 100 waits paused. The town-view focus lets a popup opened over the map pause the
        /// sequence, as the popup test shows.
        /// </summary>
        private static TutorialSequence Sequence(string id, int priority, TutorialSequenceTrigger trigger, params TutorialEntry[] entries)
        {
            TutorialSequence sequence = World.Set(ScriptableObject.CreateInstance<TutorialSequence>(), "id", id);
            World.Set(sequence, "priority", priority);
            World.Set(sequence, "focus", new TutorialTownViewFocus());
            World.Set(sequence, "trigger", trigger);
            return World.Set(sequence, "entries", entries);
        }

        /// <summary>
        /// The tutorial is switched on in the settings, and the anchor list is empty. Init comes
        /// last, after the settings and the sequences are in place.
        /// </summary>
        private static TutorialManager Tutorial(params TutorialSequence[] sequences)
        {
            TutorialSettings settings = ScriptableObject.CreateInstance<TutorialSettings>();
            settings.ChangeTutorialEnabled(true);
            TutorialManager tutorial = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            World.Set(tutorial, "refTutorialSettings", settings);
            World.Set(tutorial, "anchorItems", World.Set(ScriptableObject.CreateInstance<TutorialEntryAnchorItems>(), "items", new TutorialEntryAnchor[0]));
            World.Set(tutorial, "refTutorialSequencesOwner", World.Set(ScriptableObject.CreateInstance<TutorialSequencesOwner>(), "refSequences", sequences));
            tutorial.Init();
            return tutorial;
        }

        [Fact]
        public void A_sequence_starts_with_the_run_holds_time_through_its_entries_and_gives_it_back_when_complete()
        {
            TutorialSequence welcome = Sequence("Welcome", 100, new TutorialGameStartedTrigger(), Entry("Hello"), Entry("Map"));
            Tutorial(welcome);
            // The clock is playing first, so the test shows that the sequence pauses a running
            // clock and lets it run again once complete.
            time.Play();
            Assert.Equal(SequenceState.WaitingToTrigger, welcome.CurrentState);

            TownWorld.StartRun();

            Assert.Equal(SequenceState.Triggered, welcome.CurrentState);
            Assert.Equal("Hello", welcome.CurrentNotCompletedEntry.Id);
            Assert.Equal(SequenceState.Triggered, welcome.CurrentNotCompletedEntry.CurrentState);
            Assert.True(time.IsLocked);
            Assert.True(time.AvailableSpeedsList.IsPaused);

            // The first completion moves on to the second entry rather than ending the sequence;
            // only the second ends it.
            welcome.SetCurrentEntryComplete();
            Assert.Equal(SequenceState.Triggered, welcome.Entries[1].CurrentState);
            welcome.SetCurrentEntryComplete();

            Assert.Equal(SequenceState.Complete, welcome.CurrentState);
            Assert.False(time.IsLocked);
            Assert.False(time.AvailableSpeedsList.IsPaused);
        }

        [Fact]
        public void A_sequence_launched_by_another_waits_paused_behind_a_higher_priority_and_resumes_after_it()
        {
            TutorialSequence welcome = Sequence("Welcome", 200, new TutorialGameStartedTrigger(), Entry("Hello"));
            // This trigger is given no target. The test shows it launching at run start anyway,
            // then waiting paused behind the higher-priority sequence.
            TutorialSequence follow = Sequence("Follow", 100, new TutorialSequenceStateTrigger(), Entry("Next"));
            TutorialManager tutorial = Tutorial(welcome, follow);

            TownWorld.StartRun();

            Assert.Equal(SequenceState.Triggered, welcome.CurrentState);
            Assert.Equal(SequenceState.Paused, follow.CurrentState);
            Assert.Equal(new[] { follow }, tutorial.TutorialSequencesOwner.PausedSequences);

            // Finishing the only entry of the first sequence hands over to the paused one. Time
            // stays locked, because the follow-up now holds it.
            welcome.SetCurrentEntryComplete();

            Assert.Equal(SequenceState.Complete, welcome.CurrentState);
            Assert.Equal(SequenceState.Triggered, follow.CurrentState);
            Assert.Equal(SequenceState.Triggered, follow.Entries[0].CurrentState);
            Assert.True(time.IsLocked);
        }

        [Fact]
        public void A_loaded_run_restores_each_sequence_and_entry_state()
        {
            TutorialSequence welcome = Sequence("Welcome", 100, new TutorialGameStartedTrigger(), Entry("Hello"), Entry("Map"));
            TutorialManager tutorial = Tutorial(welcome);
            TownWorld.StartRun();
            // One of the two entries is completed before saving, so the save holds a sequence
            // still in progress.
            welcome.SetCurrentEntryComplete();
            TutorialManager.TutorialManagerSerialized save = TownWorld.SaveAndLoad<TutorialManager.TutorialManagerSerialized>(tutorial.Serialize());

            // The restart event, then Init(save), then Deserialize(save), as a loaded run goes.
            // The asserts show the first entry complete and the second current.
            TownWorld.Restart();
            tutorial.Init(save);
            tutorial.Deserialize(save);

            Assert.Equal(SequenceState.Triggered, welcome.CurrentState);
            Assert.Equal(SequenceState.Complete, welcome.Entries[0].CurrentState);
            Assert.Equal("Map", welcome.CurrentNotCompletedEntry.Id);
        }

        [Fact]
        public void A_loaded_run_whose_tutorial_villager_has_died_saves_again_with_that_villager()
        {
            Kingdom.Run.Town.TownManager town = TownWorld.Town();
            // A fresh villager owner is given to the town, so the test can fill its living list.
            Folk.Prop(town, "VillagerOwner", ScriptableObject.CreateInstance<Kingdom.Run.Villager.VillagersOwner>());
            town.VillagerOwner.LivingVillagers.Add(Folk.Villager("Ann"));
            // A data list is attached so that entry data can be added to the sequence after it
            // triggers.
            TutorialSequence welcome = World.Set(Sequence("Welcome", 100, new TutorialGameStartedTrigger(), Entry("Hello")), "sequenceDataList", new TutorialSequenceDataList());
            TutorialManager tutorial = Tutorial(welcome);
            TownWorld.StartRun();
            welcome.SequenceDataList.AddTutorialEntryData(new TutorialVillagerData { LinkedVillager = town.VillagerOwner.LivingVillagers[0] });
            TutorialManager.TutorialManagerSerialized save = TownWorld.SaveAndLoad<TutorialManager.TutorialManagerSerialized>(tutorial.Serialize());

            // The living villagers are emptied, as when the villager dies, before the restart and
            // the reload.
            town.VillagerOwner.LivingVillagers.Clear();
            TownWorld.Restart();
            tutorial.Init(save);
            tutorial.Deserialize(save);

            // Serializing again shows that the villager's id survives the reload, although no
            // living villager holds it any more.
            TutorialSequenceDataList.TutorialSequenceDataListSerialized data = (TutorialSequenceDataList.TutorialSequenceDataListSerialized)welcome.SequenceDataList.Serialize();
            Assert.Equal("Ann", ((TutorialVillagerData.TutorialVillagerDataSerialized)Assert.Single(data.DynamicDataSerialized)).VillagerId);
        }

        [Fact]
        public void A_sequence_paused_behind_a_popup_resumes_without_running_its_launch_effects_again()
        {
            DatingOwner dating = ScriptableObject.CreateInstance<DatingOwner>();
            Folk.Prop(TownWorld.Town(), "DatingOwner", dating);
            // When the sequence triggers, this effect makes dating inaccessible to the player.
            TutorialEffect lockDating = World.Set(World.Set(new TutorialChangeAccessibleToPlayerEffect(), "isAccessible", false), "targets", new TutorialAccessibleToPlayerTarget[] { new TutorialAccessibleToPlayerDatingOwner() });
            TutorialSequence welcome = World.Set(Sequence("Welcome", 100, new TutorialGameStartedTrigger(), Entry("Hello")), "effectsOnTriggered", new[] { lockDating });
            Tutorial(welcome);
            TownWorld.StartRun();
            Assert.False(dating.IsAccessibleToPlayer);
            // Dating is opened again meanwhile, as another sequence's effect would.
            dating.ChangeIsAccessibleToPlayer(true);

            // Opening the popup pauses the sequence, and closing it puts the sequence back to
            // triggered.
            ConfirmationPopup popup = GenericUITests.Confirmation("Popup");
            popup.Open();
            Assert.Equal(SequenceState.Paused, welcome.CurrentState);
            popup.Close();

            Assert.Equal(SequenceState.Triggered, welcome.CurrentState);
            Assert.Equal(SequenceState.Triggered, welcome.Entries[0].CurrentState);
            // Dating stays accessible, so resuming did not run the launch effects a second time.
            Assert.True(dating.IsAccessibleToPlayer);
        }

        [Fact]
        public void A_focus_and_conditions_trigger_launches_once_when_its_focus_comes_back_with_its_conditions_met()
        {
            // One displayed encounter spawn, so the encounter-displayed condition has something to
            // count.
            World.Set(TownView.Instance.EncounterSpawner, "encounterSpawn", new[] { World.Set(new GameObject("Spawn").AddComponent<EncounterSpawn>(), "isDisplayed", true) });
            // The trigger uses its own town-view focus rather than its sequence's focus.
            TutorialSequenceFocusAndConditionsTrigger trigger = World.Set(World.Set(new TutorialSequenceFocusAndConditionsTrigger(), "useSequenceFocus", false), "customFocus", new TutorialTownViewFocus());
            World.Set(trigger, "conditions", new TutorialConditionWithListener[] { new TutorialEncounterDisplayedNbCondition() });
            // Init comes before the subscription, and no launch is counted during it.
            trigger.Init();
            int launches = 0;
            trigger.OnTriggered += _ => launches++;

            // Opening the popup takes the focus from the town view, and closing it gives the focus
            // back; exactly one launch follows.
            ConfirmationPopup popup = GenericUITests.Confirmation("Popup");
            popup.Open();
            popup.Close();

            Assert.Equal(1, launches);
        }
    }
}
