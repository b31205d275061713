/*
 * Class satisfaction is built by copying a template with steps at 0, 30 and 70 and then
 * initialising it. It is moved up and down, capped at 100, and reloaded from its save into a fresh
 * copy. A castle view is started building, and stopping its animation partway must bring both keep
 * and quarters back to full scale.
 */
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingWorld;
using Kingdom.Run.Building.Castle.Satisfaction;
using Kingdom.Run.Building.Display;
using Kingdom.Run.Camera;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using TownWorld = Kingdom.Tests.Town.TownWorld;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Building
{
    public class CastleTests : WorldTest
    {
        internal static CastleSatisfaction Satisfaction(Class peasants)
        {
            // Keys are the values where each step begins. A SortedList keeps them in order, so
            // step indexes 0, 1 and 2 stand for 0, 30 and 70.
            var steps = new SortedList<int, SatisfactionStep> { { 0, new SatisfactionStep() }, { 30, new SatisfactionStep() }, { 70, new SatisfactionStep() } };
            var template = World.Set(new CastleSatisfaction(), "classesSatisfaction", new Dictionary<Class, ClassSatisfaction> { { peasants, World.Set(new ClassSatisfaction(), "satisfactionSteps", steps) } });
            var satisfaction = new CastleSatisfaction();
            // The working satisfaction is a copy of the template, initialised afterwards. The load
            // below uses a second copy made the same way.
            satisfaction.Copy(template);
            satisfaction.Init();
            return satisfaction;
        }

        [Fact]
        public void ClassSatisfaction_StaysWithinItsBoundary_MovesAlongItsSteps_AndComesBackFromTheSave()
        {
            TownManager town = Fixture.Town();
            Fixture.Buildings(town, new Kingdom.Run.Building.Building[0]);
            // The class id is the key under which ClassesSatisfaction lists the class.
            Class peasants = World.Set(ScriptableObject.CreateInstance<Class>(), "id", "Peasant");
            CastleSatisfaction satisfaction = Satisfaction(peasants);
            ClassSatisfaction peasant = satisfaction.ClassesSatisfaction["Peasant"];
            int changes = 0;
            satisfaction.OnOneSatisfactionChanged += () => changes++;

            // The starting value of 50 lies between 30 and 70, so the step key is 30. Adding 30
            // gives 80, which is on the step at index 2.
            Assert.Equal(50, peasant.CurrentValue);
            Assert.Equal(30, peasant.CurrentStepKey);
            peasant.IncreaseValue(30);
            Assert.Equal(2, peasant.CurrentStepIndex);
            // 80 + 50 is capped at 100.
            peasant.IncreaseValue(50);
            Assert.Equal(100, peasant.CurrentValue);
            peasant.IncreaseValue(5);
            // The count of 2 matches the two increases that moved the value; the third, already at
            // the cap, moved nothing.
            Assert.Equal(2, changes);
            peasant.DecreaseValue(75);
            // 100 − 75 = 25, which is below 30, so this is the first step.
            Assert.Equal(0, peasant.CurrentStepKey);

            var save = satisfaction.Serialize();
            CastleSatisfaction loaded = Satisfaction(peasants);
            // The fresh copy starts at 50, and loading brings back 25 and step key 0.
            loaded.Deserialize(save);
            Assert.Equal(25, loaded.ClassesSatisfaction["Peasant"].CurrentValue);
            Assert.Equal(0, loaded.ClassesSatisfaction["Peasant"].CurrentStepKey);
        }

        [Fact]
        public void CastleView_LeftDuringItsBuildAnimation_StopsThePunchOfItsQuartersToo()
        {
            TownManager town = Fixture.Town();
            Resource tickets = Fixture.Resource("Tickets", 0);
            Fixture.Resources(town, tickets);
            Builder builder = Fixture.Builder(tickets, 0.1f);
            BuildingOwner owner = Fixture.Buildings(town, new[] { builder, Fixture.Building<Kingdom.Run.Building.Building>("Keep", new ResourceCost[0]) }, Fixture.Timeline(1, builder));
            GameObject cameraObject = new GameObject("Camera");
            cameraObject.SetActive(false);
            TownCamera camera = World.Set(World.Set(cameraObject.AddComponent<TownCamera>(), "proCamera", cameraObject.AddComponent<ProCamera2D>()), "proCameraPanAndZoom", cameraObject.AddComponent<ProCamera2DPanAndZoom>());
            World.Set(TownWorld.View(), "townCamera", camera);
            BuildingAnimationSettings settings = ScriptableObject.CreateInstance<BuildingAnimationSettings>();
            Transform keep = new GameObject("KeepModel").transform, quarters = new GameObject("QuartersModel").transform;
            CastleWorld view = TownWorld.Loaded<CastleWorld>(castle =>
            {
                World.Set(castle, "refBuilding", owner.GetBuildingById("Keep"));
                World.Set(castle, "buildingName", World.Set(TownWorld.Child<BuildingNameDisplay>(castle, "Name"), "buildingName", Ui.Text("NameText")));
                World.Set(castle, "buildingAnimationSettings", settings);
                World.Set(castle, "constructionPositionTarget", keep);
                World.Set(castle, "constructionAnimators", new[] { TownWorld.Child<Animator>(castle, "Scaffold") });
                World.Set(castle, "workerGauges", new List<BuildingWorldWorkerGauge>());
                // The quarters link back to the castle and share its animation settings, with
                // their own transform to scale.
                World.Set(castle, "castleLiveableWorld", World.Set(World.Set(World.Set(TownWorld.Child<CastleLiveableWorld>(castle, "Quarters"), "castleWorld", castle), "buildingAnimationSettings", settings), "constructionPositionTarget", quarters));
            });
            view.Init();

            owner.GetBuildingById("Keep").Build();
            // After 80 frames of the build the quarters are still mid-animation, not at full
            // scale.
            World.Step(80);
            Assert.NotEqual(Vector3.one, quarters.localScale);
            // Stopping the castle's animation must stop the quarters' too: within 10 frames both
            // transforms are back to full scale.
            view.StopBuildAnimation();
            World.Step(10);
            Assert.Equal((Vector3.one, Vector3.one), (keep.localScale, quarters.localScale));
        }
    }
}
