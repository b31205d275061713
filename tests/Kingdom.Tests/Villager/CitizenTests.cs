/*
 * Tests how a citizen levels up and gains needs. The needs come from the town's
 * NeedLevelDistribution, built from single-level bands. Each citizen copies a template's levels,
 * gets its villager, then runs Init, in that order. Raising the clock's days-passed event grants
 * experience, one point per day in these tests. When a level is crossed, the needs of the new band
 * are added, or a need already held takes the new amount.
 */
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Citizen;
using Kingdom.Run.Villager.Citizen.Need;
using Kingdom.Run.Resource;
using UnityEngine;
using Xunit;
using Citizen = Kingdom.Run.Villager.Citizen.Citizen;

namespace Kingdom.Tests.Villager
{
    public class CitizenTests : WorldTest
    {
        /// <summary>
        /// A need band covering exactly one level (the range is level to level) that asks for an
        /// amount of one resource. For example, Band(1, bread, 2) asks for 2 bread at band 1.
        /// </summary>
        private static NeedLevelDistribution.NeedLevel Band(int level, Resource resource, int amount)
        {
            Need need = World.Set(ScriptableObject.CreateInstance<Need>(), "resourceNeeded", resource);
            QuantifiedNeed quantified = World.Set(World.Set(new QuantifiedNeed(), "need", need), "amountNeeded", amount);
            return World.Set(World.Set(new NeedLevelDistribution.NeedLevel(), "levelNeeded", new Vector2Int(level, level)), "need", new List<QuantifiedNeed> { quantified });
        }

        [Fact]
        public void A_citizen_levels_up_with_the_days_and_gains_the_need_of_its_new_level()
        {
            TimeManager clock = Folk.Clock();
            TownManager town = Folk.Kingdom();
            ResourcesOwner resources = Folk.Resources(town, "Bread", "Fish");
            World.Set(town, "needLevelDistribution", World.Set(ScriptableObject.CreateInstance<NeedLevelDistribution>(), "needLevels",
                new[] { Band(1, resources.GetResourceById("Bread"), 2), Band(2, resources.GetResourceById("Fish"), 3) }));
            Citizen template = ScriptableObject.CreateInstance<Citizen>();
            // Level index 0 has default values; level index 1 needs 50 XP.
            World.Set(template, "refCitizenLevels", new[] { new CitizenLevel(), World.Set(new CitizenLevel(), "refXPNeeded", 50f) });
            Citizen citizen = ScriptableObject.CreateInstance<Citizen>();
            citizen.Copy(template);
            citizen.Villager = Folk.Resident("Ann");
            citizen.Init();
            // At level 0 the citizen holds only Bread, the need of band 1.
            Assert.Equal(new[] { "Bread" }, citizen.NeedOwner.QuantifiedNeeds.Select(need => need.Need.ResourceNeeded.Id));

            // Thirty days give 30 XP, which is not yet 50.
            Folk.Raise(clock, "OnAmountOfDaysPassed", 30);
            Assert.Equal((0, 30f), (citizen.CurrentLevel, citizen.CurrentXP));
            Folk.Raise(clock, "OnAmountOfDaysPassed", 30);

            // Another 30 days make 60, passing 50: the citizen reaches level 1 with 60 - 50 = 10
            // XP left over.
            Assert.Equal((1, 10f), (citizen.CurrentLevel, citizen.CurrentXP));
            Assert.Equal(new[] { ("Bread", 2), ("Fish", 3) }, citizen.NeedOwner.QuantifiedNeeds.Select(need => (need.Need.ResourceNeeded.Id, need.FinalAmountNeeded)));
            Folk.Raise(clock, "OnAmountOfDaysPassed", 30);
            // There is no level beyond index 1, so 30 more days leave the level at 1 and the XP at
            // 10.
            Assert.Equal((1, 10f), (citizen.CurrentLevel, citizen.CurrentXP));
        }

        [Fact]
        public void A_citizen_gaining_a_need_it_holds_takes_the_amount_of_its_new_level()
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            Resource bread = Folk.Resources(town, "Bread").GetResourceById("Bread");
            NeedLevelDistribution.NeedLevel first = Band(1, bread, 2), second = Band(2, bread, 3);
            // The second band reuses the first band's Need object, so the citizen already holds
            // that need when it levels.
            World.Set(second.Need[0], "need", first.Need[0].Need);
            World.Set(town, "needLevelDistribution", World.Set(ScriptableObject.CreateInstance<NeedLevelDistribution>(), "needLevels", new[] { first, second }));
            Citizen citizen = ScriptableObject.CreateInstance<Citizen>();
            citizen.Copy(World.Set(ScriptableObject.CreateInstance<Citizen>(), "refCitizenLevels", new[] { new CitizenLevel(), World.Set(new CitizenLevel(), "refXPNeeded", 50f) }));
            citizen.Villager = Folk.Resident("Ann");
            citizen.Init();

            citizen.GainLevel();

            // The amount becomes 3: it is neither summed to 5 nor listed twice.
            Assert.Equal(new[] { ("Bread", 3) }, citizen.NeedOwner.QuantifiedNeeds.Select(need => (need.Need.ResourceNeeded.Id, need.FinalAmountNeeded)));
        }
    }
}
