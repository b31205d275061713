/*
 * Sets up a whole end-of-run scene on the application side: save manager, meta unlock, Steam and
 * achievement managers, a town with prestige and villagers, and a victory popup with its
 * thresholds. The tests then check how the run ends. When the clock reaches the end date, the run
 * is won. Giving up or having no villagers left ends it as a game over. The prestige bar fills one
 * segment at a time, and the meta money reward comes from the thresholds reached. Saves go into a
 * temporary folder that the constructor points XDG_DATA_HOME at and that Dispose deletes.
 */
using System.IO;
using Kingdom.Application.Generic;
using Kingdom.Application.MetaUnlock;
using Kingdom.Application.Save;
using Kingdom.Run.Achievements;
using Kingdom.Run.GameOver;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Tests.Application;
using TMPro;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The end of a run: the victory popup that awards the meta money from the prestige gained, saves
    /// the application, puts the run save away and fills its prestige bar. Saves go to a folder of the test's own.
    /// </summary>
    public class GameOverTests : WorldTest
    {
        /// <summary>
        /// A GUID makes the folder unique to each test instance, so tests running at the same time
        /// never share saves.
        /// </summary>
        readonly string dataHome = Path.Combine(Path.GetTempPath(), "kingdom-test-run2-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The earlier value is kept so Dispose can put it back, even when it was unset (null).
        /// </summary>
        readonly string keptDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        VictoryPopup popup;
        PrestigeThreshold[] thresholds;

        public GameOverTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);

        public override void Dispose()
        {
            // The base cleanup runs first, before the folder is removed. The Exists check covers
            // tests that never wrote a save.
            base.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", keptDataHome);
            if (Directory.Exists(dataHome))
                Directory.Delete(dataHome, true);
        }

        /// <summary>
        /// A one-year run with the given prestige and living villagers; meta money 1 from 10 prestige, 3 from 20,
        /// the bar reaching 0.3 and 0.6 at those thresholds and 1 at 40.
        /// </summary>
        TownManager Run(int prestige, int villagers)
        {
            RunData run = new RunData();
            run.Manager(run.customized, run.hard);
            // The bar ends at 40 prestige. Rewards are 1 meta money at 10 prestige and 3 at 20,
            // and the bar thresholds below place those at 0.3 and 0.6.
            World.Set(SettingsLinker.Instance, "metaUnlockSettings", AppWorld.Asset<MetaUnlockSettings>("maxPrestigeBar", 40,
                "rewardThreshold", new[] { Reward(10, 1), Reward(20, 3) }));
            SaveManager saveManager = AppWorld.Add<SaveManager>();
            TownWorld.Time(1, TownWorld.FortyDays);
            saveManager.Init();
            AppWorld.Add<Framework.Steam.SteamManager>();
            AppWorld.Add<AchievementManager>();
            AppWorld.Add<MetaUnlockManager>("metaUnlock", AppWorld.Asset<MetaUnlock>()).Init();
            TownManager town = TownWorld.Town(TownWorld.Resource("Prestige"));
            town.ResourcesOwner.GetResourceById("Prestige").ChangeValue(prestige);
            VillagersOwner owner = ScriptableObject.CreateInstance<VillagersOwner>();
            // Zero villagers is the case that ends the run in defeat, as the theory's first row
            // checks.
            for (int i = 0; i < villagers; i++)
                owner.LivingVillagers.Add(ScriptableObject.CreateInstance<Kingdom.Run.Villager.Villager>());
            World.Set(town, "<VillagerOwner>k__BackingField", owner);
            thresholds = new[] { Threshold(0.3f), Threshold(0.6f) };
            // The callback fills the popup's references on the new component: labels, the bar
            // image, the holders and the two threshold objects.
            popup = TownWorld.Loaded<VictoryPopup>(victory =>
            {
                World.Set(victory, "popupCanvasGroup", victory.gameObject.AddComponent<CanvasGroup>());
                World.Set(victory, "prestigeThreshold", thresholds);
                World.Set(victory, "prestigeBar", new GameObject("Bar").AddComponent<Image>());
                foreach (string label in new[] { "prestigeLabel", "titleLabel", "descriptionLabel" })
                    World.Set(victory, label, new GameObject(label).AddComponent<TextMeshProUGUI>());
                foreach (string holder in new[] { "holderButtons", "holderVictory", "holderGameOver" })
                    World.Set(victory, holder, new GameObject(holder));
                World.Set(victory, "holderImages", new Image[0]);
            });
            // The town's victory popup is reached through this link, so OpenVictoryPopup and the
            // end date act on this popup.
            World.Set(UILinker.Instance, "restartPopup", popup);
            return town;
        }

        static RewardThreshold Reward(int prestige, int metaMoney)
            => World.Set(World.Set(new RewardThreshold(), "prestigeNeeded", prestige), "metaMoneyGained", metaMoney);

        static PrestigeThreshold Threshold(float barPercentage)
        {
            PrestigeThreshold threshold = new GameObject("Threshold").AddComponent<PrestigeThreshold>();
            World.Set(threshold, "barPercentage", barPercentage);
            World.Set(threshold, "prestigeValueLabel", threshold.gameObject.AddComponent<TextMeshProUGUI>());
            World.Set(threshold, "metaMoneyValueLabel", new GameObject("MetaMoney").AddComponent<TextMeshProUGUI>());
            World.Set(threshold, "goOrnement", new GameObject("Ornement"));
            // The trophy transform is the threshold's own, so nothing else is needed for it.
            World.Set(threshold, "transTrophy", threshold.transform);
            return World.Set(threshold, "unlockedImages", new Image[0]);
        }

        GameObject Holder(string name) => World.Get<GameObject>(popup, name);

        [Fact]
        public void A_run_reaching_its_end_date_is_won_awards_and_saves_the_meta_money_puts_the_run_save_away_and_fills_the_bar()
        {
            // 15 prestige passes the 10 threshold but not the 20 one, so the reward is 1 meta
            // money. The bar sits halfway along the second segment: 0.3 + (15 − 10) / (20 − 10) ×
            // 0.3 = 0.45.
            Run(prestige: 15, villagers: 2);
            Directory.CreateDirectory(SaveManager.PlatformFolderPath);
            // A run save on disk gives the end of the run a file to move into the backup folder as
            // RunSave_1.txt.
            File.WriteAllText(SaveManager.Instance.RunSerializer.FilePath, "run");
            bool? won = null;
            TownManager.Instance.OnGameFinished += victory => won = victory;

            TimeManager.Instance.Play();
            // Twelve one-second steps carry the clock past the one-year end date.
            World.Step(12, 1f);

            Assert.True(won);
            Assert.True(popup.IsOpened);
            Assert.True(Holder("holderVictory").activeSelf);
            Assert.False(Holder("holderGameOver").activeSelf);
            Assert.Equal(Localizer.Get("VictoryPopup_PrestigeTitle"), World.Get<TextMeshProUGUI>(popup, "titleLabel").text);
            // Only the text before the first { placeholder is compared, because the description
            // has values filled in.
            Assert.StartsWith(Localizer.Get("VictoryPopup_TimeTitle").Split('{')[0], World.Get<TextMeshProUGUI>(popup, "descriptionLabel").text);
            Assert.Equal(1, MetaUnlock.Instance.MetaMoney);
            Assert.False(File.Exists(SaveManager.Instance.RunSerializer.FilePath));
            Assert.True(File.Exists(Path.Combine(SaveManager.BackupFolderPath, "RunSave_1.txt")));
            // Init followed by loading the application save shows the meta money was written to
            // disk, not only held in memory.
            MetaUnlockManager.Instance.Init();
            Assert.True(SaveManager.Instance.TryLoad(SaveManager.Instance.ApplicationSerializer));
            Assert.Equal(1, MetaUnlock.Instance.MetaMoney);

            // The buttons stay hidden while the bar is still filling. Six more seconds let it
            // finish.
            Assert.False(Holder("holderButtons").activeSelf);
            World.Step(6, 1f);
            Assert.True(Holder("holderButtons").activeSelf);
            Assert.Equal(0.45f, World.Get<Image>(popup, "prestigeBar").fillAmount, 3);
            // Only the 10-prestige threshold is reached at 15.
            Assert.True(thresholds[0].IsUnlocked);
            Assert.False(thresholds[1].IsUnlocked);
            Assert.True(World.Get<GameObject>(thresholds[0], "goOrnement").activeSelf);
        }

        [Theory]
        [InlineData(false, 0, TownManager.EnumEndGameState.Defeat, "VictoryPopup_GameOverTitle", "VictoryPopup_GameOverDescription")]
        [InlineData(true, 2, TownManager.EnumEndGameState.GivingUp, "VictoryPopup_GiveUpOverTitle", "VictoryPopup_GiveUpDescription")]
        public void Giving_up_or_losing_every_villager_ends_the_run_as_a_game_over(bool giveUp, int villagers, TownManager.EnumEndGameState state, string title, string description)
        {
            // Rows: without giving up, no villagers gives Defeat. Giving up with two villagers
            // gives GivingUp.
            TownManager town = Run(prestige: 0, villagers);
            bool? won = null;
            town.OnGameFinished += victory => won = victory;

            town.OpenVictoryPopup(giveUp);

            Assert.Equal(state, town.EndGameState);
            // OnGameFinished fires with false in both game-over cases, so won is false, not left
            // null.
            Assert.Equal(state == TownManager.EnumEndGameState.Victory, won);
            Assert.Equal(state == TownManager.EnumEndGameState.Victory, Holder("holderVictory").activeSelf);
            Assert.Equal(state != TownManager.EnumEndGameState.Victory, Holder("holderGameOver").activeSelf);
            Assert.Equal(Localizer.Get(title), World.Get<TextMeshProUGUI>(popup, "titleLabel").text);
            Assert.StartsWith(Localizer.Get(description).Split('{')[0], World.Get<TextMeshProUGUI>(popup, "descriptionLabel").text);
        }

        /// <summary>
        /// At 0 prestige the bar stays empty and the buttons show at once. At 5 the bar is half of
        /// the first segment: 5 / 10 × 0.3 = 0.15, with no reward. At 30 the bar is 0.6 + (30 − 20)
        /// / (40 − 20) × 0.4 = 0.8, with 3 meta money and both steps reached.
        /// </summary>
        [Theory]
        [InlineData(0, 0f, 0, 0)]
        [InlineData(5, 0.15f, 0, 0)]
        [InlineData(30, 0.8f, 3, 2)] // past the last threshold the bar runs on to the settings' maximum
        public void The_bar_fills_by_segments_between_thresholds_and_the_reward_is_the_last_threshold_reached(int prestige, float fill, int metaMoney, int stepsReached)
        {
            TownManager town = Run(prestige, villagers: 1);
            List<int> steps = new List<int>();
            int fillings = 0;
            // fillings goes up when a fill starts and down when it stops, so zero at the end means
            // every fill finished.
            popup.OnPrestigeStepReached += steps.Add;
            popup.OnFillPrestigeBarStarted += () => fillings++;
            popup.OnFillPrestigeBarStopped += () => fillings--;

            town.OpenVictoryPopup();
            Assert.Equal(prestige == 0, Holder("holderButtons").activeSelf);
            World.Step(6, 1f);

            Assert.True(Holder("holderButtons").activeSelf);
            Assert.Equal(0, fillings);
            Assert.Equal(fill, World.Get<Image>(popup, "prestigeBar").fillAmount, 3);
            Assert.Equal(metaMoney, MetaUnlock.Instance.MetaMoney);
            // Steps are reported in order, from 0 up to the last one reached.
            Assert.Equal(Enumerable.Range(0, stepsReached), steps);
            // Only the highest threshold reached shows its ornament.
            Assert.Equal(Enumerable.Range(0, 2).Select(i => i == stepsReached - 1), thresholds.Select(threshold => World.Get<GameObject>(threshold, "goOrnement").activeSelf));
        }
    }
}
