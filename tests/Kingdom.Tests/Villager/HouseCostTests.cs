/*
 * Checks how the road's house cost grows with the number of houses built, and how builder tickets
 * reduce it. Both tests build the same gold and wood cost settings, add houses through Folk.House,
 * and compare the GetCurrentCost results as id and amount pairs.
 */
using Kingdom.Run.Building;
using Kingdom.Run.House;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Villager
{
    public class HouseCostTests : WorldTest
    {
        /// <summary>The road's house cost as Road.Init readies it: gold from the first house, wood once two are built.</summary>
        private static HouseCostSettings Settings(TownManager town)
        {
            ResourcesOwner resources = Folk.Resources(town, "Gold", "Wood");
            HouseCostResourceSetting Setting(string id, string formula, int housesRequired)
            {
                // Each setting takes its resource from the town's resources owner, which
                // Folk.Resources has just installed.
                HouseCostResourceSetting setting = World.Set(new HouseCostResourceSetting(), "resource", resources.GetResourceById(id));
                // Only the formula text is set here; settings.Init runs once both settings are in
                // place.
                World.Set(setting, "costFormula", World.Set(new Kingdom.Application.Formula.Formula(), "formula", formula));
                return World.Set(setting, "housesBuiltNbRequired", housesRequired);
            }
            HouseCostSettings settings = World.Set(ScriptableObject.CreateInstance<HouseCostSettings>(), "resourcesSettings",
                new[] { Setting("Gold", "10 + 5 * HouseNb", 0), Setting("Wood", "HouseNb", 2) });
            settings.Init();
            // A fresh builder is installed before any cost is asked for, because the cost reads
            // its tickets and discount.
            town.BuildingOwner.Builder = ScriptableObject.CreateInstance<Builder>();
            return settings;
        }

        /// <summary>
        /// Flattens costs to (id, amount) pairs in their listed order, so Assert.Equal checks both
        /// content and order.
        /// </summary>
        private static (string, int)[] Costs(ResourceCosts costs) => costs.Costs.Select(cost => (cost.Resource.Id, cost.Amount)).ToArray();

        [Fact]
        public void A_new_house_costs_more_with_every_house_built_and_asks_for_wood_from_the_second()
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            HouseCostSettings settings = Settings(town);

            // With no houses built, gold is 10 + 5 × 0 = 10, and wood, which requires two built
            // houses, is left out.
            Assert.Equal(new[] { ("Gold", 10) }, Costs(settings.GetCurrentCost()));
            Folk.House();
            Folk.House();
            // After two houses, gold is 10 + 5 × 2 = 20 and wood is the house count, 2.
            Assert.Equal(new[] { ("Gold", 20), ("Wood", 2) }, Costs(settings.GetCurrentCost()));
        }

        [Fact]
        public void Builder_tickets_discount_a_house_cost_once()
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            HouseCostSettings settings = Settings(town);
            Folk.House();
            Folk.House();
            // Two tickets with a discount value of 0.1 each.
            World.Set(town.BuildingOwner.Builder, "ticketDiscountValue", 0.1f);
            town.BuildingOwner.Builder.AssignedTickets = 2;

            ResourceCosts costs = settings.GetCurrentCost();

            // Gold drops from 20 to 16, which is 20 less 2 × 0.1 of it, while wood stays at 2.
            Assert.Equal(new[] { ("Gold", 16), ("Wood", 2) }, Costs(costs));
        }
    }
}
