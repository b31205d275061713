/*
 * Drives a road built from a template through purchases, console commands and a save round trip,
 * checking house counts, lots, prices and residents. The Road helper assembles the smallest town
 * the road needs (clock, kingdom, sound, gold and tickets, a builder) and a template whose house
 * cost formula is HouseNb*10. It then creates the road, sets it on the town, copies the template
 * and initialises it. The tests read the gold back through TownManager.Instance, so they rely on
 * the helper having set that town up.
 */
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.House;
using Kingdom.Run.Resource;
using Kingdom.Run.Road;
using Kingdom.Run.Town;
using Kingdom.Tests.Villager;
using TPLib.Debugging;
using UnityEngine;
using Xunit;
using House = Kingdom.Run.House.House;

namespace Kingdom.Tests.Town
{
    public class RoadTests : WorldTest
    {
        /// <summary>
        /// The town of the villager tests with a road copied and initialised from a template, as TownManager.Init does:
        /// start houses with one child slot each, a new house costing HouseNb*10 gold.
        /// </summary>
        static Road Road(int startHouses, int maxHouses, int gold = 100)
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            World.Set(new GameObject("Sound").AddComponent<SoundManager>(), "ambiancePlayer", new GameObject("Ambiance").AddComponent<AmbiancePlayer>());
            ResourcesOwner resources = Folk.Resources(town, "Gold", "Tickets");
            resources.GetResourceById("Gold").ChangeValue(gold);
            Kingdom.Run.Building.Builder builder = Building.Fixture.Builder(resources.GetResourceById("Tickets"), 0.1f);
            Building.Fixture.Buildings(town, new[] { builder }, Building.Fixture.Timeline(1, builder));
            House basic = ScriptableObject.CreateInstance<House>();
            World.Set(basic, "ownerSlot", new HouseSlot(null));
            World.Set(basic, "partnerSlot", new HouseSlot(null));
            World.Set(basic, "childSlots", new[] { new HouseSlot(null) });
            // The cost setting charges gold by the formula, so with 3 houses the next costs 30 and
            // with 4 it costs 40.
            HouseCostResourceSetting cost = World.Set(new HouseCostResourceSetting(), "resource", resources.GetResourceById("Gold"));
            World.Set(cost, "costFormula", World.Set(new Kingdom.Application.Formula.Formula(), "formula", "HouseNb*10"));
            DeterminedRoad template = ScriptableObject.CreateInstance<DeterminedRoad>();
            // An array of nulls: its length alone gives the starting count, as the first test's
            // three houses show.
            World.Set(template, "startHouses", new House[startHouses]);
            World.Set(template, "basicHouse", basic);
            World.Set(template, "houseCostSettings", World.Set(ScriptableObject.CreateInstance<HouseCostSettings>(), "resourcesSettings", new[] { cost }));
            World.Set(template, "maxHousesCount", maxHouses);
            Road road = template.CreateInstance();
            Folk.Prop(town, "Road", road);
            road.Copy(template);
            road.Init();
            return road;
        }

        [Fact]
        public void Houses_are_bought_at_a_price_rising_with_their_number_filling_lots_of_four_up_to_the_maximum()
        {
            Road road = Road(startHouses: 3, maxHouses: 6);
            int lotsUnlocked = 0;
            road.OnNewHouseLotUnlocked += () => lotsUnlocked++;
            Resource gold = TownManager.Instance.ResourcesOwner.GetResourceById("Gold");

            Assert.Equal(3, road.Houses.Count);
            Assert.Equal(30, road.NewHouseCosts.Costs[0].Amount);
            Assert.True(road.CanBuyNewHouse());
            // 100 gold minus the 30 of the fourth house leaves 70, and the fifth is priced at 40.
            road.BuyNewHouse();

            Assert.Equal(70, gold.CurrentValue);
            Assert.Equal(40, road.NewHouseCosts.Costs[0].Amount);
            // The event has fired once by the first purchase, and per the final assertion no later
            // purchase fires it again, not even the one that opens lot 1.
            Assert.Equal(1, lotsUnlocked);
            Assert.Equal(4, road.HouseLots[0].Houses.Count);
            Assert.Same(road.Houses[3].HouseLot, road.HouseLots[0]);
            // The fifth house costs 40, leaving 30, short of the sixth's 50, so it can no longer
            // be bought normally.
            road.BuyNewHouse();
            Assert.Same(road.HouseLots[1], road.LastHouseLot);
            Assert.False(road.CanBuyNewHouse());
            // Forced purchases charge nothing: the gold stays at 30 while the sixth house is
            // added, and at that maximum a second forced purchase adds no house.
            road.BuyNewHouse(force: true);
            Assert.True(road.HasMaxHouses);
            road.BuyNewHouse(force: true);

            Assert.Equal(6, road.Houses.Count);
            Assert.Equal(30, gold.CurrentValue);
            Assert.Equal(1, lotsUnlocked);
        }

        [Fact]
        public void The_console_buys_houses_and_moves_an_adults_family_in_refusing_a_child_and_a_wrong_house()
        {
            Road road = Road(startHouses: 1, maxHouses: 8);
            DebugManager console = new GameObject("Console").AddComponent<DebugManager>();
            console.RegisterAssemblyCommands();
            Kingdom.Run.Villager.Villager ann = Folk.Resident("Ann"), bob = Folk.Resident("Bob"), kid = Folk.Resident("Kid", 8);

            // With one house the first purchase costs 10; gold then stays at 90 after the second
            // command adds two more, so those are not charged.
            Assert.True(console.ExecuteCommand("RoadBuyNewHouse"));
            Assert.True(console.ExecuteCommand("RoadBuyNewHouse 1 2"));
            Assert.Equal(4, road.Houses.Count);
            Assert.Equal(90, TownManager.Instance.ResourcesOwner.GetResourceById("Gold").CurrentValue);

            // Ann moves into house index 2 as its owner; Bob, given no index, lands in house 0.
            Assert.True(console.ExecuteCommand("RoadMoveIn Ann 2"));
            Assert.Same(road.Houses[2], ann.Family.Liveable);
            Assert.Same(ann, road.Houses[2].OwnerSlot.Villager);
            Assert.True(console.ExecuteCommand("RoadMoveIn Bob"));
            Assert.Same(road.Houses[0], bob.Family.Liveable);

            // These commands' results are not asserted, only that they change nothing: the
            // eight-year-old gets no house, and Bob, sent to index 4 when only houses 0 to 3
            // exist, stays in house 0.
            console.ExecuteCommand("RoadMoveIn Kid");
            console.ExecuteCommand("RoadMoveIn Bob 4");
            Assert.Null(kid.Family.Liveable);
            Assert.Same(road.Houses[0], bob.Family.Liveable);
            Assert.False(console.ExecuteCommand("RoadMoveIn Nobody"));
        }

        [Fact]
        public void A_loaded_road_rebuilds_its_houses_and_lots_with_their_families()
        {
            Road road = Road(startHouses: 5, maxHouses: 8);
            Kingdom.Run.Villager.Villager ann = Folk.Resident("Ann");
            road.Houses[4].ChangeFamily(ann.Family);
            road.ChangeIsAccessibleToPlayer(false);
            var save = TownWorld.SaveAndLoad<DeterminedRoad.DeterminedRoadSerialized>(road.Serialize());
            // The save was taken with Ann in house 4 and the road hidden from the player; clearing
            // the family afterwards means the loaded road can only get it back from the save.
            road.Houses[4].ChangeFamily(null);

            // The loaded road is made from the live road as its template and set on the town
            // before Init and Deserialize take the save.
            Road loaded = road.CreateInstance();
            Folk.Prop(TownManager.Instance, "Road", loaded);
            loaded.Copy(road);
            loaded.Init(save);
            loaded.Deserialize(save);

            Assert.Equal(5, loaded.Houses.Count);
            // Five houses span two lots of four, so the last lot is lot 1.
            Assert.Same(loaded.HouseLots[1], loaded.LastHouseLot);
            Assert.Same(loaded.Houses[4], ann.Family.Liveable);
            Assert.False(loaded.IsAccessibleToPlayer);
        }
    }
}
