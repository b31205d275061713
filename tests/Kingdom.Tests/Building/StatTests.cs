/*
 * Builds stats from their assets into a StatsOwner tied to Mortal, a small ICanDie. It checks
 * clamping and rounding, building bonuses, stat groups, a points pool, and a health stat that
 * drains over time. StatBonus is changed through static calls, so the first test resets it both
 * before and after, keeping its bonus out of other tests.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Stat;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Building
{
    public class StatTests : WorldTest
    {
        /// <summary>The owner a StatsOwner answers to (a villager in the game).</summary>
        class Mortal : ICanDie
        {
            public bool IsDead { get; private set; }
            public event System.Action OnDied = () => { };
            public bool IsExiled => false;
            public event System.Action OnExiled = () => { };
            public string Id => "Ann";
            public int Age => 30;
            public bool CanDie => !IsDead;
            public bool CanExile => false;
            /// <summary>
            /// IsDead is set before OnDied is raised, so a handler already sees the death.
            /// </summary>
            public void Die() { IsDead = true; OnDied(); }
        }

        [Fact]
        public void StatsOwner_ClampsAndRoundsValues_AddsBuildingBonus_AndGroupsSumTheirBest()
        {
            StatBonus.ResetStatBonus();
            FloatStat strength = Fixture.Stat<FloatStat>("Strength", new Vector2(0, 10));
            IntStat wit = Fixture.Stat<IntStat>("Wit", new Vector2(0, 10));
            StatGroup caracs = World.Set(Fixture.Stat<StatGroup>("Caracs", Vector2.zero), "groupedStats", new Stat[] { strength, wit });
            StatsOwner owner = Fixture.Stats(new Mortal(), new[] { Fixture.Start(strength, 3), Fixture.Start(wit, 4) }, caracs);
            var group = (StatGroup)owner.GetStatById("Caracs");

            // The group starts at 3 + 4 = 7.
            Assert.Equal(7, group.GetFinalValue());
            // Strength 3 + 9 = 12 is clamped to 10. Wit is an int stat, so setting it to 2.6
            // rounds to 3, and the building bonus of 2 makes 5.
            owner.IncreaseStat("Strength", 9);
            owner.SetStat("Wit", 2.6f);
            StatBonus.ChangeBuildingBonus("Wit", 2);

            Assert.Equal(10, owner.GetStatById("Strength").GetFinalValue());
            Assert.Equal(5, owner.GetStatById("Wit").GetFinalValue());
            // The group's boundaries add the members' ranges, 0–10 twice, to give 0–20. Its value
            // is 10 + 5 = 15, and Strength, the higher stat, is BestStat.
            Assert.Equal(new Vector2(0, 20), group.Boundaries);
            Assert.Equal(15, group.GetFinalValue());
            Assert.Same(owner.GetStatById("Strength"), group.BestStat);
            StatBonus.ResetStatBonus();
        }

        [Fact]
        public void PointsPool_SpendsThePoolAboveTheMinimums_AndNeverRaisesAStatPastItsCap()
        {
            Kingdom.Run.Stat.CustomizedStat.CustomizedStatSetting Setting(string id, int min, int max) =>
                World.Set(World.Set(new Kingdom.Run.Stat.CustomizedStat.CustomizedStatSetting(), "minMaxValue", new Vector2Int(min, max)),
                    "specifiedStat", Fixture.Start(Fixture.Stat<FloatStat>(id, new Vector2(0, 10)), 0));
            var pool = World.Set(World.Set(new Kingdom.Run.Stat.CustomizedStat.CustomizedStatGroupWithPointsPool(), "pointsPoolRange", new Vector2Int(15, 15)),
                "customizedStats", new[] { Setting("Strength", 5, 5), Setting("Wit", 2, 8) });

            // The minimums take 5 + 2 of the 15 points. Wit can only rise to its cap of 8, so 2
            // points stay unspent.
            pool.Init();

            Assert.Equal(new[] { 5f, 8f }, System.Array.ConvertAll(pool.CustomizedStats, stat => stat.StartValue));
        }

        [Fact]
        public void HealthStat_StartsWithItsLocationBonus_DrainsEachCountdown_AndKillsAtZero()
        {
            Fixture.Town();
            FloatStat location = Fixture.Stat<FloatStat>("Location", new Vector2(0, 10));
            HealthStat health = Fixture.Stat<HealthStat>("Health", new Vector2(0, 100));
            // Location 5 on 0–10 puts the start bonus at 5 within its range of 2–8, so health
            // starts at 20 + 5 = 25.
            World.Set(health, "statStartBonus", location);
            World.Set(health, "startBonusRange", new Vector2Int(2, 8));
            // Each countdown takes Location * 2 = 10.
            Fixture.Formula(health, "lostValue", "Location * 2");
            var mortal = new Mortal();
            StatsOwner owner = Fixture.Stats(mortal, new[] { Fixture.Start(location, 5), Fixture.Start(health, 20) });
            Stat runHealth = owner.GetStatById("Health");

            Assert.Equal(25, runHealth.GetFinalValue());
            // There is no drain within 29 days. By day 45 one drain has taken 25 to 15, and by day
            // 105 later drains have reached zero and killed the mortal.
            Fixture.PassDays(29);
            Assert.Equal(25, runHealth.GetFinalValue());
            Fixture.PassDays(16);
            Assert.Equal(15, runHealth.GetFinalValue());
            Fixture.PassDays(15);
            Fixture.PassDays(30);
            Assert.True(mortal.IsDead);
        }
    }
}
