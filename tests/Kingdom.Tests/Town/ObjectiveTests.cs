/*
 * Wires one objective through the tracked-data manager. A tracker sums the wood added to the town,
 * a ReachTrackedDataCondition with a value of 10 watches it, and the objective pays 3 prestige
 * once the condition holds. Each test calls Init first, and nothing is counted until the run
 * starts. The last test saves the manager after 7 wood, reloads it, and finishes the objective
 * from the restored value.
 */
using Kingdom.Run.Objective;
using Kingdom.Run.Objective.ObjectiveCondition;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.TrackedData;
using Kingdom.Run.TrackedData.DataTracker;
using Kingdom.Run.TrackedData.DataTracker.ResourceDataTracker;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// A run's objective "gather 10 wood": the tracker sums the wood added to the town, the
    /// condition watches the tracker, the objective pays its prestige.
    /// </summary>
    public class ObjectiveTests : WorldTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with a fresh town and
        /// manager.
        /// </summary>
        private readonly TownManager town;
        private readonly TrackedDataManager tracked;

        public ObjectiveTests()
        {
            Resource wood = TownWorld.Resource("Wood");
            Resource prestige = TownWorld.Resource("Prestige");
            TownWorld.Loader();
            town = TownWorld.Town(wood, prestige);

            FloatDataTracker woodAdded = World.Set(World.Set(ScriptableObject.CreateInstance<TownResourceAddedDataTracker>(), "id", "WoodAdded"), "resource", wood);
            ReachTrackedDataCondition condition = World.Set(World.Set(new ReachTrackedDataCondition(), "dataTracker", woodAdded), "valueToReach", 10f);
            Objective objective = ScriptableObject.CreateInstance<Objective>();
            World.Set(objective, "id", "GatherWood");
            World.Set(objective, "difficulty", World.Set(ScriptableObject.CreateInstance<ObjectiveDifficulty>(), "prestigeAmountReward", 3));
            World.Set(World.Get<ObjectiveConditions>(objective, "objectiveConditions"), "conditions", new ObjectiveCondition[] { condition });

            tracked = new GameObject("TrackedDataManager").AddComponent<TrackedDataManager>();
            World.Set(tracked, "refDataTrackersOwner", World.Set(ScriptableObject.CreateInstance<DataTrackersOwner>(), "dataTrackers", new[] { woodAdded }));
            // prestigeResource is the town resource the objective's reward is paid into.
            World.Set(tracked, "refObjectivesOwner", World.Set(World.Set(ScriptableObject.CreateInstance<ObjectivesOwner>(), "objectives", new[] { objective }), "prestigeResource", prestige));
        }

        /// <summary>
        /// The objective is looked up through the manager's owner, because the constructor keeps no
        /// reference to the one it made.
        /// </summary>
        private Objective GatherWood => tracked.ObjectivesOwner.GetObjectiveById("GatherWood");

        private void AddWood(int amount) => town.ResourcesOwner.IncreaseResource("Wood", amount);

        [Fact]
        public void The_objective_completes_once_the_tracked_wood_reaches_its_value_and_pays_its_prestige()
        {
            tracked.Init();
            TownWorld.StartRun();
            List<Objective> completed = new List<Objective>();
            tracked.ObjectivesOwner.OnObjectiveCompleted += completed.Add;

            AddWood(6);
            Assert.False(GatherWood.IsCompleted);
            // 6 + 5 = 11 passes the value of 10. The tracker keeps 11 and does not stop at the
            // target.
            AddWood(5);

            Assert.Equal(11, tracked.DataTrackersOwner.GetDataTracker("WoodAdded").CurrentValue);
            Assert.True(GatherWood.IsCompleted);
            Assert.Equal(new[] { GatherWood }, completed);
            // The reward goes both into the town's prestige resource and into the owner's running
            // total.
            Assert.Equal(3, town.ResourcesOwner.GetResourceById("Prestige").CurrentValue);
            Assert.Equal(3, tracked.ObjectivesOwner.TotalPrestigeEarned);
        }

        [Fact]
        public void Nothing_is_tracked_before_the_run_has_started()
        {
            tracked.Init();

            // The run has not started, so the 20 wood is ignored and the tracker stays at 0.
            AddWood(20);

            Assert.Equal(0, tracked.DataTrackersOwner.GetDataTracker("WoodAdded").CurrentValue);
            Assert.False(GatherWood.IsCompleted);
        }

        [Fact]
        public void A_loaded_run_keeps_the_tracked_progress_and_completes_from_there()
        {
            tracked.Init();
            TownWorld.StartRun();
            AddWood(7);
            // The save is taken after 7 wood, below the value of 10.
            TrackedDataManager.TrackedDataManagerSerialized save = TownWorld.SaveAndLoad<TrackedDataManager.TrackedDataManagerSerialized>(tracked.Serialize());

            TownWorld.Restart();
            // Init with the save comes before Deserialize, then the run starts again. The restored
            // 7 plus 3 makes exactly 10, which completes the objective, so reaching the value is
            // enough.
            tracked.Init(save);
            tracked.Deserialize(save);
            TownWorld.StartRun();
            Assert.Equal(7, tracked.DataTrackersOwner.GetDataTracker("WoodAdded").CurrentValue);
            AddWood(3);

            Assert.True(GatherWood.IsCompleted);
        }
    }
}
