/*
 * Builds the objectives panel from a row prefab and a tracked-data manager holding two objectives,
 * both driven by one tracker that counts the wood added. The test then adds wood through the
 * town's resources. While the popup is closed, the row refreshes its progress, icon, seals and
 * reward parts by itself. The order of the rows and the total prestige earned change only when the
 * panel is refreshed. Both objectives pay 3 prestige, and they differ in level and in the value
 * they must reach.
 */
using Kingdom.Run.Objective;
using Kingdom.Run.Objective.ObjectiveCondition;
using Kingdom.Run.Objective.ObjectivePopup;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.TrackedData;
using Kingdom.Run.TrackedData.DataTracker;
using Kingdom.Run.TrackedData.DataTracker.ResourceDataTracker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The objectives panel of the prestige popup: a row an objective, made from the row prefab,
    /// showing its progress until it completes.
    /// </summary>
    public class ObjectiveDisplayTests : WorldTest
    {
        /// <summary>The objective row prefab, its parts as children.</summary>
        static ObjectivePopupEntry RowPrefab() => TownWorld.Loaded<ObjectivePopupEntry>(row =>
        {
            // Each part is a child named after the field it fills, so the prefab's structure
            // matches the row's references.
            World.Set(row, "rectTransform", row.gameObject.AddComponent<RectTransform>());
            foreach (string text in new[] { "titleText", "descriptionText", "progressBarText", "prestigeAmountText", "prestigeCompletedAmountText" })
                World.Set(row, text, TownWorld.Child<TextMeshProUGUI>(row, text));
            foreach (string image in new[] { "spriteIcon", "progressBarFGImg" })
                World.Set(row, image, TownWorld.Child<Image>(row, image));
            foreach (string part in new[] { "progressBar", "successText", "rewardCompleted", "rewardNotCompleted", "objectiveCompletedSeal", "objectiveNotCompletedSeal" })
                World.Set(row, part, TownWorld.Child<RectTransform>(row, part).gameObject);
            foreach (string transform in new[] { "objectifBackgroundTransform", "titleRectTransform", "sealRectTransform" })
                World.Set(row, transform, TownWorld.Child<RectTransform>(row, transform));
            World.Set(row, "descriptionCanvasGroup", row.gameObject.AddComponent<CanvasGroup>());
        });

        /// <summary>
        /// icons[0] is the icon shown before completion and icons[1] the one shown after. The
        /// objective has a single condition on the given tracker.
        /// </summary>
        static Objective Objective(string id, int level, FloatDataTracker tracker, float valueToReach, params Sprite[] icons)
        {
            Objective objective = ScriptableObject.CreateInstance<Objective>();
            World.Set(objective, "id", id);
            World.Set(objective, "difficulty", World.Set(World.Set(ScriptableObject.CreateInstance<ObjectiveDifficulty>(), "prestigeAmountReward", 3), "level", level));
            World.Set(objective, "spriteIconNotCompleted", icons[0]);
            World.Set(objective, "spriteIconCompleted", icons[1]);
            ReachTrackedDataCondition condition = World.Set(World.Set(new ReachTrackedDataCondition(), "dataTracker", tracker), "valueToReach", valueToReach);
            // The objective comes with its own conditions holder, which is read and then given the
            // one condition.
            World.Set(World.Get<ObjectiveConditions>(objective, "objectiveConditions"), "conditions", new ObjectiveCondition[] { condition });
            return objective;
        }

        [Fact]
        public void A_row_shows_its_objectives_progress_then_its_completion_and_completed_objectives_go_last()
        {
            Resource wood = TownWorld.Resource("Wood"), prestige = TownWorld.Resource("Prestige");
            TownWorld.Loader();
            TownManager town = TownWorld.Town(wood, prestige);
            World.Set(TownWorld.Linker(), "objectivePopup", new GameObject("ObjectivePopup").AddComponent<ObjectivePopup>());
            Sprite todo = Sprite.Create(null, new Rect(0, 0, 10, 10), Vector2.zero), done = Sprite.Create(null, new Rect(0, 0, 20, 20), Vector2.zero);
            FloatDataTracker woodAdded = World.Set(World.Set(ScriptableObject.CreateInstance<TownResourceAddedDataTracker>(), "id", "WoodAdded"), "resource", wood);
            TrackedDataManager tracked = new GameObject("TrackedDataManager").AddComponent<TrackedDataManager>();
            World.Set(tracked, "refDataTrackersOwner", World.Set(ScriptableObject.CreateInstance<DataTrackersOwner>(), "dataTrackers", new[] { woodAdded }));
            // Hoard, at level 2, is listed first, yet the panel first shows GatherWood, at level
            // 1, as checked below.
            World.Set(tracked, "refObjectivesOwner", World.Set(World.Set(ScriptableObject.CreateInstance<ObjectivesOwner>(), "objectives",
                new[] { Objective("Hoard", 2, woodAdded, 100f, todo, done), Objective("GatherWood", 1, woodAdded, 10f, todo, done) }), "prestigeResource", prestige));
            // Init comes before StartRun, since no wood is tracked before the run starts.
            tracked.Init();
            TownWorld.StartRun();
            RectTransform rows = new GameObject("Rows").AddComponent<RectTransform>();
            ObjectivePopupObjectivesPanel panel = TownWorld.Loaded<ObjectivePopupObjectivesPanel>(p =>
            {
                World.Set(p, "entryPrefab", RowPrefab());
                World.Set(p, "entriesParent", rows);
                World.Set(p, "totalPrestigeEarnedText", TownWorld.Child<TextMeshProUGUI>(p, "Total"));
            });
            // One frame lets the panel make a row for each objective.
            World.Step();

            ObjectivePopupEntry Row(int index) => rows.GetChild(index).GetComponent<ObjectivePopupEntry>();
            ObjectivePopupEntry gather = Row(0);
            T Part<T>(string name) => World.Get<T>(gather, name);
            Assert.Equal(new[] { "GatherWood", "Hoard" }, new[] { Row(0).LinkedObjective.Id, Row(1).LinkedObjective.Id });
            Assert.Equal("Objective_Name_GatherWood", Part<TextMeshProUGUI>("titleText").text);
            // The reward text is the difficulty's prestigeAmountReward, 3, with a plus sign.
            Assert.Equal("+3", Part<TextMeshProUGUI>("prestigeAmountText").text);

            town.ResourcesOwner.IncreaseResource("Wood", 6);
            // 6 of 10 gives the text 6 / 10 and a bar fill of 0.6.
            Assert.Equal("6 / 10", Part<TextMeshProUGUI>("progressBarText").text);
            Assert.Equal(0.6f, Part<Image>("progressBarFGImg").fillAmount, 3);
            Assert.Same(todo, Part<Image>("spriteIcon").sprite);
            Assert.True(Part<GameObject>("objectiveNotCompletedSeal").activeSelf);

            // 6 + 5 = 11 reaches 10, so the row switches to its completed parts.
            town.ResourcesOwner.IncreaseResource("Wood", 5);
            Assert.False(Part<GameObject>("progressBar").activeSelf);
            Assert.True(Part<GameObject>("successText").activeSelf);
            Assert.True(Part<GameObject>("objectiveCompletedSeal").activeSelf);
            Assert.True(Part<GameObject>("rewardCompleted").activeSelf);
            Assert.Same(done, Part<Image>("spriteIcon").sprite);
            // A completed objective's description is dimmed to half opacity.
            Assert.Equal(0.5f, Part<CanvasGroup>("descriptionCanvasGroup").alpha);

            // The popup is closed: the order and the total change when it is next refreshed.
            Assert.Same(gather, Row(0));
            // After the refresh the completed objective goes below the open one, and the total
            // counts its 3 prestige.
            panel.Refresh();
            Assert.Equal(new[] { "Hoard", "GatherWood" }, new[] { Row(0).LinkedObjective.Id, Row(1).LinkedObjective.Id });
            Assert.Equal("3", World.Get<TextMeshProUGUI>(panel, "totalPrestigeEarnedText").text);
        }
    }
}
