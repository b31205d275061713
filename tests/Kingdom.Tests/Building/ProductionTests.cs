/*
 * Builds a farm-like building through Farm, puts a worker in its slot, passes days, and checks
 * what the town's resources receive and the yearly rates they report. Farm wires up three things:
 * a product scaled by skill, an optional input cost, and a builder on a two-step timeline. It
 * returns the town's building so each test can reach its slots. The tests then read the town's own
 * resources by id rather than the assets passed in. The first test checks that a class amount
 * reaches a formula correctly under a culture that uses a decimal comma.
 */
using System.Linq;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using UnityEngine;
using Xunit;
using BuildingAsset = Kingdom.Run.Building.Building;

namespace Kingdom.Tests.Building
{
    public class ProductionTests : WorldTest
    {
        /// <summary>
        /// A built farm whose worker makes BaseResource * Skill1Bonus of the product every 30 days, the bonus from
        /// 1 to 3 along Farming; with a need, each production first takes that much of it.
        /// </summary>
        internal static BuildingAsset Farm(TownManager town, Stat farming, Resource product, ResourceAmount need, params Resource[] resources)
        {
            // Tickets is the resource the builder below is made with, so it is registered with the
            // town together with the caller's resources.
            Resource tickets = Fixture.Resource("Tickets", 0);
            Fixture.Resources(town, new[] { tickets }.Concat(resources).ToArray());
            BuildingAsset farm = Fixture.Building<BuildingAsset>("Farm", null, Fixture.Slot());
            World.Set(farm, "buildingProfile", World.Set(new BuildingProfile(), "buildingPrimarySkill", farming));
            // With Farming on 0–10 the bonus runs from 1 to 3. A skill of 5 gives 2, so each
            // production makes 10 * 2 = 20; a skill of 0 gives 10.
            var amount = World.Set(World.Set(new ResourceAmountWithBonus(), "baseResourceProduced", new ResourceAmount(product, 10)), "skillBonusRange", new Vector2(1, 3));
            Fixture.Formula(amount, "amountProducedFormula", "BaseResource * Skill1Bonus");
            World.Set(farm.BuildingEffects.ProductionsEffects, "productionsEffects", new BuildingProductionEffect[] { World.Set(new ProduceResourceWithStatBonusEffect(), "resourcesProduce", new[] { amount }) });
            // A null need leaves the production without conditions, so nothing is taken before a
            // production.
            if (need != null)
            {
                // The cost's formula is just BaseResource, so each production takes exactly the
                // need's amount, as the bakery test's 7 − 5 = 2 shows.
                var cost = Fixture.Formula(World.Set(new ResourceCostWithBonus(), "baseResourceProduced", need), "amountProducedFormula", "BaseResource");
                var condition = World.Set(new BuildingProductionConditions(), "conditions", new BuildingProductionCondition[] { World.Set(new ResourceProductionCondition(), "resourceCost", cost) });
                World.Set(farm.BuildingEffects.ProductionsEffects, "productionsConditions", condition);
            }
            Builder builder = Fixture.Builder(tickets, 0.1f);
            // The returned building is looked up by id among the town's buildings, and its slots
            // are the ones the tests fill.
            return Fixture.Buildings(town, new[] { builder, farm }, Fixture.Timeline(2, builder, farm)).GetBuildingById("Farm");
        }

        [Fact]
        public void DecreaseStatByClass_PutsAFractionalClassAmountIntoItsFormula_UnderADecimalCommaCulture()
        {
            // The current culture is kept so the finally block can restore it; without that, the
            // French culture would leak into later tests on the same thread.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            TownManager town = Fixture.Town();
            Stat farming = Fixture.Stat<FloatStat>("Farming", new Vector2(0, 10));
            Resource wheat = Fixture.Resource("Wheat", 0, 100);
            BuildingSlot slot = Farm(town, farming, wheat, null, wheat).BuildingSlots[0];
            slot.ChangeVillager(Fixture.Worker("Ann", Fixture.Start(farming, 5)));
            // The worker gets the Peasant class so the effect's class table finds an entry, which
            // is 1.5 for Peasant.
            var peasant = World.Set(ScriptableObject.CreateInstance<Kingdom.Run.Villager.Class.Class>(), "id", "Peasant");
            Kingdom.Tests.Villager.Folk.Prop(slot.Villager.ClassesOwner, "CurrentClass", peasant);
            var values = new Kingdom.Application.Generic.ClassFloatDictionary { [peasant] = 1.5f };
            var effect = World.Set(World.Set(new DecreaseStatByClassEffect(), "decreasedValuesByClass", values), "formula", "# * 2");

            // fr-FR uses a comma as its decimal separator, so the assertion shows the amount 1.5
            // still reaches "# * 2" as 1.5 and yields 3.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                Assert.Equal(3f, effect.GetValue((WorkerSlot)slot));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Worker_FillsTheGauge_ProducesBySkill_AndCountsAYearlyRateUntilHeLeaves()
        {
            TownManager town = Fixture.Town();
            Stat farming = Fixture.Stat<FloatStat>("Farming", new Vector2(0, 10));
            Resource wheatAsset = Fixture.Resource("Wheat", 0, 100);
            BuildingAsset farm = Farm(town, farming, wheatAsset, null, wheatAsset);
            Resource wheat = town.ResourcesOwner.GetResourceById("Wheat");
            BuildingSlot slot = farm.BuildingSlots[0];

            // Wheat counts as produced as soon as the built farm exists, before any worker is
            // assigned.
            Assert.True(wheat.IsProduced);
            slot.ChangeVillager(Fixture.Worker("Ann", Fixture.Start(farming, 5)));
            // The gauge takes 30 days, and the rate of 244 is the 20 per production counted over a
            // year.
            Assert.Equal(30, slot.GaugeCompleteTime);
            Assert.Equal(244, wheat.ResourceProduction.GetBuildingProduction());

            // Nothing is produced in 29 days. Two more days complete the gauge at day 30, add the
            // 20 wheat and start the next gauge, which then stands at 1 day.
            Fixture.PassDays(29);
            Assert.Equal(0, wheat.CurrentValue);
            Fixture.PassDays(2);
            Assert.Equal(20, wheat.CurrentValue);
            Assert.Equal(1, slot.CurrentGaugeTime);

            // Removing the worker clears the rate and resets the gauge, and another 30 days add
            // nothing.
            slot.ChangeVillager(null);
            Assert.Equal(0, wheat.ResourceProduction.GetBuildingProduction());
            Assert.Equal(0, slot.CurrentGaugeTime);
            Fixture.PassDays(30);
            Assert.Equal(20, wheat.CurrentValue);
        }
    
        [Fact]
        public void ProductionNeed_IsTakenAtEachProduction_AndItsLackStopsTheGaugeUntilRestocked()
        {
            TownManager town = Fixture.Town();
            Stat farming = Fixture.Stat<FloatStat>("Farming", new Vector2(0, 10));
            Resource flourAsset = Fixture.Resource("Flour", 7, 100), breadAsset = Fixture.Resource("Bread", 0, 100);
            BuildingAsset bakery = Farm(town, farming, breadAsset, new ResourceAmount(flourAsset, 5), flourAsset, breadAsset);
            Resource flour = town.ResourcesOwner.GetResourceById("Flour"), bread = town.ResourcesOwner.GetResourceById("Bread");
            BuildingSlot slot = bakery.BuildingSlots[0];

            // Skill 0 gives a bonus of 1, so each production makes 10 bread from 5 flour. The
            // yearly rates are asserted as −60 flour and 122 bread.
            slot.ChangeVillager(Fixture.Worker("Ann", Fixture.Start(farming, 0)));
            Assert.Equal(-60, flour.ResourceProduction.GetBuildingConsumption());
            Assert.Equal(122, bread.ResourceProduction.GetBuildingProduction());

            // The first production takes 5 of the 7 flour. The 2 left cannot pay for the next one,
            // so both rates fall to 0 and the bakery reports missing resources.
            Fixture.PassDays(30);
            Assert.Equal(2, flour.CurrentValue);
            Assert.Equal(10, bread.CurrentValue);
            Assert.Equal(0, flour.ResourceProduction.GetBuildingConsumption());
            Assert.Equal(0, bread.ResourceProduction.GetBuildingProduction());
            Assert.True(bakery.HasNotEnoughResources());

            // While flour is short, another 30 days produce nothing. Adding 3 brings flour to
            // exactly 5, which restores the bread rate at once, and the next production takes all
            // of it.
            Fixture.PassDays(30);
            Assert.Equal(10, bread.CurrentValue);
            town.ResourcesOwner.IncreaseResource("Flour", 3);
            Assert.Equal(122, bread.ResourceProduction.GetBuildingProduction());
            Fixture.PassDays(30);
            Assert.Equal(0, flour.CurrentValue);
            Assert.Equal(20, bread.CurrentValue);
        }
    }
}
