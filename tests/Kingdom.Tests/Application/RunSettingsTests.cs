/*
 * Builds the main menu's run settings assets in code and checks how the difficulty chosen for each
 * system drives the difficulty modifiers. RunData creates one system, two difficulties, two
 * durations, a customized and a relaxed preset, and an economy cost modifier. Its Manager method
 * registers these as the game's settings and then starts a RunSettingsManager. The tests read
 * modified values, preset difficulties and a serialize-then-init round trip from that manager.
 */
using Kingdom.Application.RunSettings;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>The run settings assets of the main menu, built in code.</summary>
    internal class RunData
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these assets already exist when
        /// the relaxed preset and the modifier below refer to them.
        /// </summary>
        internal RunSystemSettings economy = AppWorld.Asset<RunSystemSettings>("id", "Economy");
        internal RunDifficultySettings easy = AppWorld.Asset<RunDifficultySettings>("id", "Easy");
        internal RunDifficultySettings hard = AppWorld.Asset<RunDifficultySettings>("id", "Hard");
        internal RunDurationSettings shortRun = AppWorld.Asset<RunDurationSettings>("id", "Short");
        internal RunDurationSettings longRun = AppWorld.Asset<RunDurationSettings>("id", "Long");
        internal RunPresetSettings customized = AppWorld.Asset<RunPresetSettings>("id", "Custom", "isCustomized", true);
        internal RunPresetSettings relaxed;
        internal RunDifficultyModifierSettings economyModifier;
        internal RunAllSettingsItems items;

        public RunData()
        {
            // The relaxed preset fixes the economy system to Easy.
            relaxed = AppWorld.Asset<RunPresetSettings>("id", "Relaxed", "systemsDifficulties", new[] { new RunSystemDifficulty(economy, easy) });
            // Easy halves a base value, and Hard doubles it and adds one, so 10 becomes 5 or 21.
            economyModifier = AppWorld.Asset<RunDifficultyModifierSettings>("id", "EconomyCosts", "refSystemSettings", economy, "difficultyModifiers", new[]
            {
                Modifier(easy, 0.5f, "BaseValue * Modifier"),
                Modifier(hard, 2f, "BaseValue * Modifier + 1"),
            });
            items = AppWorld.Asset<RunAllSettingsItems>(
                "difficultySettingsItems", AppWorld.Asset<RunDifficultySettingsItems>("items", new[] { easy, hard }),
                "difficultyModifierSettingsItems", AppWorld.Asset<RunDifficultyModifierSettingsItems>("items", new[] { economyModifier }),
                "presetSettingsItems", AppWorld.Asset<RunPresetSettingsItems>("items", new[] { customized, relaxed }),
                "runDurationSettingsItems", AppWorld.Asset<RunDurationSettingsItems>("items", new[] { shortRun, longRun }),
                "systemSettingsItems", AppWorld.Asset<RunSystemSettingsItems>("items", new[] { economy }),
                "customizedPreset", customized);
            // The item lists are initialised only after every asset has been set on them.
            items.Init();
        }

        /// <summary>
        /// Fills the private fields of a modifier formula. World.Set returns the object it changed,
        /// so the last call's result is the finished formula.
        /// </summary>
        internal static RunDifficultyModifierFormula Modifier(RunDifficultySettings difficulty, float modifier, string formula)
        {
            var modifierFormula = new RunDifficultyModifierFormula();
            World.Set(modifierFormula, "refDifficulty", difficulty);
            World.Set(modifierFormula, "modifier", modifier);
            return World.Set(modifierFormula, "strFormula", formula);
        }

        /// <summary>The run settings manager of the scene, its settings set up from the inspector's choices.</summary>
        internal RunSettingsManager Manager(RunPresetSettings preset, RunDifficultySettings economyDifficulty)
        {
            // Registers the item lists and the formulas first. The run settings asset then starts
            // with the short duration, the given preset and the given economy difficulty.
            AppWorld.Settings(items);
            AppWorld.Formulas();
            RunSettings settings = AppWorld.Asset<RunSettings>("refRunDuration", shortRun, "refRunPreset", preset,
                "refSystemsDifficulties", new[] { new RunSystemDifficulty(economy, economyDifficulty) });
            RunSettingsManager manager = AppWorld.Add<RunSettingsManager>("refRunSettings", settings);
            manager.Init();
            return manager;
        }
    }

    /// <summary>
    /// The run settings chosen in the main menu (duration, preset, a difficulty per system) and the
    /// difficulty modifiers that the game's costs and amounts pass their values through.
    /// </summary>
    public class RunSettingsTests : WorldTest
    {
        /// <summary>
        /// xUnit builds a new test class instance for every test, so each test gets fresh assets. A
        /// change such as the relaxed preset's customized flag does not carry over to other tests.
        /// </summary>
        readonly RunData run = new RunData();

        [Fact]
        public void ALocalModifierFollowsTheDifficultyChosenForItsSystem()
        {
            RunSettingsManager manager = run.Manager(run.customized, run.hard);
            var costModifier = new RunGlobalOrLocalDifficultyModifier();
            World.Set(costModifier.LocalDifficultyModifier, "useDifficultyModifier", true);
            World.Set(costModifier.LocalDifficultyModifier, "difficultyModifier", run.economyModifier);

            // Economy is set to Hard, whose formula gives 10 * 2 + 1 = 21.
            Assert.Equal(21, costModifier.GetModifiedValue(10, null));

            manager.RunSettings.ChangeSystemDifficulty(run.economy, run.easy);
            // After economy switches to Easy, the same modifier gives 10 * 0.5 = 5.
            Assert.Equal(5, costModifier.GetModifiedValue(10, null));

            // This static switch makes the modifier return the base value. It is reset in the
            // finally block so other tests see modifiers again.
            RunSettingsManager.DisableDifficultyModifiers = true;
            try { Assert.Equal(10, costModifier.GetModifiedValue(10, null)); }
            finally { RunSettingsManager.DisableDifficultyModifiers = false; }
        }

        [Theory]
        [InlineData(false, 30f)]
        [InlineData(true, 10f)]
        public void WithoutALocalModifierTheGlobalOneAppliesUnlessRefused(bool dontApplyGlobal, float value)
        {
            run.Manager(run.customized, run.hard);
            var costModifier = World.Set(new RunGlobalOrLocalDifficultyModifier(), "dontApplyGlobalDifficultyModifier", dontApplyGlobal);

            // The second argument is a Hard modifier of 3, so 10 becomes 30. Refusing the global
            // modifier leaves 10.
            Assert.Equal(value, costModifier.GetModifiedValue(10, RunData.Modifier(run.hard, 3f, "BaseValue * Modifier")));
        }

        [Theory]
        [InlineData(false, "Easy")]
        [InlineData(true, "Hard")]
        public void APresetGivesItsDifficultiesUnlessCustomized(bool isCustomized, string difficulty)
        {
            // When not customized, the relaxed preset's own Easy overrides the Hard chosen in the
            // settings. When customized, the settings' Hard stays.
            World.Set(run.relaxed, "isCustomized", isCustomized);

            Assert.Equal(difficulty, run.Manager(run.relaxed, run.hard).RunSettings.GetSystemDifficulty(run.economy).Id);
        }

        [Fact]
        public void SavedRunSettingsAreRestoredByIdAndAnUnknownPresetBecomesTheCustomizedOne()
        {
            RunSettingsManager manager = run.Manager(run.customized, run.hard);
            manager.RunSettings.ChangeRunDuration(run.longRun);
            // This preset is not in the item lists, so restoring it by id finds nothing.
            manager.RunSettings.ChangeRunPreset(AppWorld.Asset<RunPresetSettings>("id", "Removed"));
            var saved = (RunSettingsManager.RunSettingsManagerSerialized)manager.Serialize();
            manager.RunSettings.ChangeRunDuration(run.shortRun);
            // These changes come after serializing, and Init must undo them.
            manager.RunSettings.ChangeSystemDifficulty(run.economy, run.easy);

            manager.Init(saved);

            Assert.Same(run.longRun, manager.RunSettings.RunDuration);
            Assert.Same(run.customized, manager.RunSettings.RunPreset);
            // Economy was Hard when saved, so it returns to Hard instead of the later Easy.
            Assert.Same(run.hard, manager.RunSettings.GetSystemDifficulty(run.economy));
        }
    }
}
