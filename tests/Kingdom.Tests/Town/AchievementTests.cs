using Framework.Steam;
using Kingdom.Run.Achievements;
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Objective.ObjectiveCondition;
using Kingdom.Run.Resource;
using Kingdom.Run.TrackedData;
using Kingdom.Tests.Villager;
using Steamworks;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// A run's achievement "trade 75 gold and 75 wood" with a Steam client running: the merchant's
    /// deals count on Steam's stats up to the achievement's progress range, Steam unlocks it, and
    /// the run's save keeps the conditions already met.
    /// </summary>
    public class AchievementTests : WorldTest
    {
        public override void Dispose()
        {
            SteamAPI.IsClientRunning = false;
            SteamUserStats.AchievementProgressLimits.Clear();
            base.Dispose();
        }

        static ResourcesAmountFromTradingCondition Traded(Resource resource) =>
            World.Set(World.Set(new ResourcesAmountFromTradingCondition(), "targetedResource", resource), "achievementStat", RunStart.Asset<AchievementStat>("steamId", "STAT_" + resource.Id));

        /// <summary>A deal with the merchant that gives the amount of the resource, paid.</summary>
        static void Paid(Resource resource, int amount)
        {
            TradingSpaceInfo space = NeighbourhoodManager.Instance.NeighbourTrading.TradingSpaceInfo[0];
            space.ChangeResources(new ResourceCost(resource, 0, false), new ResourceAmount(resource, amount));
            space.Pay();
        }

        [Fact]
        public void Deals_with_the_merchant_unlock_the_achievement_on_Steam_and_the_run_save_keeps_its_progress()
        {
            SteamAPI.IsClientRunning = true;
            SteamUserStats.AchievementProgressLimits["ACH_TRADER"] = (0, 75);
            RunStart.Add<SteamManager>();
            ResourcesOwner resources = TradingTests.Market().resources;
            Resource gold = resources.GetResourceById("Gold"), wood = resources.GetResourceById("Wood");
            Achievement trader = RunStart.Asset<Achievement>("steamId", "ACH_TRADER", "devId", "Trader",
                "objectiveConditions", World.Set(new ObjectiveConditions(), "conditions", new ObjectiveCondition[] { Traded(gold), Traded(wood) }));
            TownWorld.Loader();
            AchievementManager achievements = RunStart.Add<AchievementManager>("runAchievementsOwner", RunStart.Asset<AchievementsOwner>("achievements", new[] { trader }),
                "globalAchievementsOwner", RunStart.Asset<AchievementsOwner>());
            TrackedDataManager tracked = RunStart.Deep(RunStart.Add<TrackedDataManager>());
            // As the scene loader wakes, then starts a new run.
            achievements.InitIfNeeded();
            achievements.InitGlobalAchievements();
            tracked.Init();
            achievements.InitRunAchievements();
            TownWorld.StartRun();

            Paid(gold, 30);
            Paid(gold, 45);
            Paid(wood, 30);
            Assert.False(achievements.IsAchievementAlreadyUnlocked(trader));
            var save = TownWorld.SaveAndLoad<AchievementsOwner.AchievementsOwnerSerialized>(achievements.RunSerialize());

            // As the scene loader loads the run's save.
            TownWorld.Restart();
            achievements.InitRunAchievements(save);
            achievements.RunDeserialize(save);
            Paid(wood, 45);

            Assert.True(achievements.IsAchievementAlreadyUnlocked(trader));
            Assert.True(achievements.RunAchievementsOwner.GetAchievementByDevId("Trader").IsCompleted);
        }
    }
}
