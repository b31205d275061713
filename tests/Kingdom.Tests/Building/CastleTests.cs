using System.Collections.Generic;
using Kingdom.Run.Building.Castle.Satisfaction;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Building
{
    public class CastleTests : WorldTest
    {
        /// <summary>
        /// Builds satisfaction the way a run does: a template whose one class has steps starting at
        /// 0, 30 and 70 is copied into a fresh instance, which Init then sets up.
        /// </summary>
        internal static CastleSatisfaction Satisfaction(Class peasants)
        {
            var steps = new SortedList<int, SatisfactionStep> { { 0, new SatisfactionStep() }, { 30, new SatisfactionStep() }, { 70, new SatisfactionStep() } };
            var template = World.Set(new CastleSatisfaction(), "classesSatisfaction", new Dictionary<Class, ClassSatisfaction> { { peasants, World.Set(new ClassSatisfaction(), "satisfactionSteps", steps) } });
            var satisfaction = new CastleSatisfaction();
            satisfaction.Copy(template);
            satisfaction.Init();
            return satisfaction;
        }

        [Fact]
        public void ClassSatisfaction_StaysWithinItsBoundary_MovesAlongItsSteps_AndComesBackFromTheSave()
        {
            TownManager town = Fixture.Town();
            Fixture.Buildings(town, new Kingdom.Run.Building.Building[0]);
            Class peasants = World.Set(ScriptableObject.CreateInstance<Class>(), "id", "Peasant");
            CastleSatisfaction satisfaction = Satisfaction(peasants);
            ClassSatisfaction peasant = satisfaction.ClassesSatisfaction["Peasant"];
            int changes = 0;
            satisfaction.OnOneSatisfactionChanged += () => changes++;

            // Init starts the class at 50, which lies in the step that begins at 30.
            Assert.Equal(50, peasant.CurrentValue);
            Assert.Equal(30, peasant.CurrentStepKey);
            peasant.IncreaseValue(30);
            // 50 + 30 = 80 is past the 70 threshold, so this is the third step, index 2.
            Assert.Equal(2, peasant.CurrentStepIndex);
            peasant.IncreaseValue(50);
            // 80 + 50 is held at the top of 100, and the further 5 below leaves it there.
            Assert.Equal(100, peasant.CurrentValue);
            peasant.IncreaseValue(5);
            Assert.Equal(2, changes);
            peasant.DecreaseValue(75);
            // 100 - 75 = 25 is under the 30 threshold, so the step falls back to the one at 0.
            Assert.Equal(0, peasant.CurrentStepKey);

            var save = satisfaction.Serialize();
            // A second instance is built the same way, so the 25 and its step can only come from
            // the save.
            CastleSatisfaction loaded = Satisfaction(peasants);
            loaded.Deserialize(save);
            Assert.Equal(25, loaded.ClassesSatisfaction["Peasant"].CurrentValue);
            Assert.Equal(0, loaded.ClassesSatisfaction["Peasant"].CurrentStepKey);
        }
    }
}
