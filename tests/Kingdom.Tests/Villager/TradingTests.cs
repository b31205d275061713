/*
 * Tests the neighbour merchant: when it arrives, which of its three stalls open, what a stall asks
 * and gives, paying, leaving once offers lapse, the trader building unlocking every stall, and
 * save/load. Merchant copies a settings template into a fresh instance and registers it on the
 * neighbourhood manager. It then calls Init, and calls Deserialize when given a save. Market
 * readies the clock, the kingdom and four resources. Each test moves time by raising the clock's
 * OnAmountOfDaysPassed event.
 */
using TownBuilding = Kingdom.Run.Building.Building;
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Resource;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.TownEvent;
using UnityEngine;
using Xunit;

using Status = Kingdom.Run.Neighbourhood.NeighbourTrading.EnumStatus;

namespace Kingdom.Tests.Villager
{
    public class TradingTests : WorldTest
    {
        /// <summary>
        /// The merchant as NeighbourhoodManager.Init readies it: first visit after 10 days, offers
        /// open 30 days, then back after "50 + 10 * NbTradingDeal" days; it asks 10 wood, stone or clay and
        /// gives gold at twice their worth; the trader building is not built.
        /// </summary>
        private static NeighbourTrading Merchant(TownManager town, ResourcesOwner resources, NeighbourTrading.NeighbourTradingSerialized save = null)
        {
            Folk.Prop(town, "EventOwner", ScriptableObject.CreateInstance<EventOwner>());
            TownBuilding trader = World.Set(ScriptableObject.CreateInstance<TownBuilding>(), "id", "Trader");
            // The building owner holds the same trader object the settings name. Setting IsBuilt
            // on it in a test therefore changes the building the merchant's settings point to.
            Folk.Prop(town.BuildingOwner, "Buildings", new Dictionary<string, TownBuilding> { { "Trader", trader } });
            // Every ratio is a base resource with an amount formula of 10. Gold is given at ratio
            // 2 and the others are asked at ratio 1. For example, 10 wood asked brings 20 gold,
            // the figures the tests expect.
            ResourceRatio Ratio(string id, int ratio, bool asked, bool given) =>
                new ResourceRatio(resources.GetResourceById(id), ResourceRatio.ResourceCategory.Base, ratio, Formula("10"), asked, given);
            MerchantResourcesTable table = World.Set(ScriptableObject.CreateInstance<MerchantResourcesTable>(), "availableTownResources",
                new[] { Ratio("Gold", 2, false, true), Ratio("Wood", 1, true, false), Ratio("Stone", 1, true, false), Ratio("Clay", 1, true, false) });
            // All four random multipliers are the constant 1, so offer amounts are fixed. Which of
            // wood, stone or clay a stall asks still varies, and the tests never assume one.
            foreach (string multiplier in new[] { "randomMultiplierResourceFormulaX", "randomMultiplierResourceFormulaY", "randomMultiplierGoldFormulaX", "randomMultiplierGoldFormulaY" })
                World.Set(table, multiplier, Formula("1"));
            NeighbourTradingCooldownSetting cooldown = World.Set(new NeighbourTradingCooldownSetting(), "firstCooldown", 10);
            World.Set(cooldown, "cooldownFormula", Formula("50 + 10 * NbTradingDeal"));
            NeighbourTradingSettings settings = World.Set(ScriptableObject.CreateInstance<NeighbourTradingSettings>(), "traderBuilding", trader);
            World.Set(settings, "merchantResourcesTable", table);
            World.Set(settings, "cooldownSetting", cooldown);
            World.Set(settings, "callingCostHeart", World.Set(new NeighbourTradingCallCostHeart(null, 0, false), "rerollFormula", Formula("1")));
            World.Set(settings, "callingCostVegetable", World.Set(new NeighbourTradingCallCostVegetable(null, 0, false), "rerollFormula", Formula("1")));
            NeighbourTrading template = World.Set(ScriptableObject.CreateInstance<NeighbourTrading>(), "tradingSettings", settings);
            // The merchant has three stalls.
            World.Set(template, "tradingSpaceInfo", new[] { new TradingSpaceInfo(), new TradingSpaceInfo(), new TradingSpaceInfo() });
            NeighbourTrading trading = ScriptableObject.CreateInstance<NeighbourTrading>();
            trading.Copy(template);
            // An existing manager is reused, so a merchant loaded later in the same test replaces
            // the first one on that manager.
            Folk.Prop(NeighbourhoodManager.Instance ?? new GameObject("Neighbourhood").AddComponent<NeighbourhoodManager>(), "NeighbourTrading", trading);
            trading.Init(save);
            if (save != null)
                trading.Deserialize(save);
            return trading;
        }

        /// <summary>A kingdom of gold, wood, stone and clay on the first of January, the merchant readied for it.</summary>
        internal static (TimeManager clock, TownManager town, ResourcesOwner resources, NeighbourTrading trading) Market()
        {
            TimeManager clock = Folk.Clock();
            TownManager town = Folk.Kingdom();
            ResourcesOwner resources = Folk.Resources(town, "Gold", "Wood", "Stone", "Clay");
            Folk.Formula("0");
            return (clock, town, resources, Merchant(town, resources));
        }

        /// <summary>
        /// Builds a formula holding only the given text in its formula field.
        /// </summary>
        private static Kingdom.Application.Formula.Formula Formula(string text) => World.Set(new Kingdom.Application.Formula.Formula(), "formula", text);

        [Fact]
        public void The_merchant_comes_after_the_first_cooldown_trades_wood_for_gold_and_leaves()
        {
            var (clock, _, resources, trading) = Market();
            // Nine days leave one day of the 10-day first cooldown, so the merchant has not come
            // yet.
            Folk.Raise(clock, "OnAmountOfDaysPassed", 9);
            Assert.False(trading.IsTradingAvailable);

            Folk.Raise(clock, "OnAmountOfDaysPassed", 1);

            Assert.True(trading.IsTradingAvailable);
            // With the trader building unbuilt, only the first stall opens and the other two stay
            // locked.
            Assert.Equal(new[] { Status.Available, Status.LockedTrader, Status.LockedTrader }, trading.TradingSpaceInfo.Select(space => space.Status));
            TradingSpaceInfo space = trading.TradingSpaceInfo[0];
            Assert.Equal((10, "Gold", 20), (space.ResourceAsked.Amount, space.ResourceGiven.Resource.Id, space.ResourceGiven.Amount));
            // The kingdom starts with none of the asked resource, so no trade is possible until 10
            // of it are added.
            Assert.False(trading.HasAPossibleTrade);
            resources.IncreaseResource(space.ResourceAsked.Resource.Id, 10);
            Assert.True(trading.HasAPossibleTrade);

            // Paying moves gold from 0 to 20 and the asked resource from 10 to 0. The merchant
            // then leaves. A cooldown of 50 matches "50 + 10 * NbTradingDeal" at a deal count of
            // 0, so the test expects the cooldown to be taken before the count rises to 1.
            space.Pay();

            Assert.Equal((20, 0), (resources.GetResourceById("Gold").CurrentValue, resources.GetResourceById(space.ResourceAsked.Resource.Id).CurrentValue));
            Assert.Equal((false, 50, 1), (trading.IsTradingAvailable, trading.TradingCooldown, trading.NbTradingDeal));
            Assert.Equal(Status.WaitingForMerchant, space.Status);
        }

        [Fact]
        public void Left_unanswered_the_merchant_leaves_when_its_offers_run_out_and_returns_after_the_cooldown()
        {
            var (clock, _, _, trading) = Market();
            Folk.Raise(clock, "OnAmountOfDaysPassed", 10);

            // The merchant arrives on day 10 and its offers lapse 30 days later. With no deal
            // made, the next cooldown is 50 + 10 * 0 = 50.
            Folk.Raise(clock, "OnAmountOfDaysPassed", 30);

            Assert.Equal((false, 50, Status.WaitingForMerchant), (trading.IsTradingAvailable, trading.TradingCooldown, trading.TradingSpaceInfo[0].Status));
        }

        [Fact]
        public void Once_the_trader_is_built_the_merchant_opens_every_stall_asks_each_resource_once_and_stays_after_a_deal()
        {
            var (clock, _, resources, trading) = Market();
            TownBuilding trader = trading.TradingSettings.TraderBuilding;
            // The trader counts as built, and its construction event is raised before the merchant
            // arrives.
            trader.IsBuilt = true;
            Folk.Raise(trader, "OnBuildingConstruction");
            Folk.Raise(clock, "OnAmountOfDaysPassed", 10);

            Assert.All(trading.TradingSpaceInfo, space => Assert.Equal(Status.Available, space.Status));
            Assert.Equal(3, trading.TradingSpaceInfo.Select(space => space.ResourceAsked.Resource.Id).Distinct().Count());
            resources.IncreaseResource(trading.TradingSpaceInfo[1].ResourceAsked.Resource.Id, 10);
            trading.TradingSpaceInfo[1].Pay();

            // With the trader built, a deal does not send the merchant away; only the paid stall
            // waits for its return.
            Assert.Equal((true, 1), (trading.IsTradingAvailable, trading.NbTradingDeal));
            Assert.Equal(new[] { Status.Available, Status.WaitingForMerchant, Status.Available }, trading.TradingSpaceInfo.Select(space => space.Status));
        }

        [Fact]
        public void A_saved_merchant_comes_back_with_its_offers_and_keeps_counting_down()
        {
            var (clock, town, resources, trading) = Market();
            Folk.Raise(clock, "OnAmountOfDaysPassed", 10);
            TradingSpaceInfo offer = trading.TradingSpaceInfo[0];

            // The merchant is saved right after arriving and loaded into a new instance through
            // Init plus Deserialize. Its remaining 30 days and its offers must carry over.
            NeighbourTrading loaded = Merchant(town, resources, (NeighbourTrading.NeighbourTradingSerialized)trading.Serialize());

            TradingSpaceInfo space = loaded.TradingSpaceInfo[0];
            Assert.Equal((true, 30, Status.Available), (loaded.IsTradingAvailable, loaded.TradingCooldown, space.Status));
            Assert.Equal((offer.ResourceAsked.Resource.Id, 10, "Gold", 20), (space.ResourceAsked.Resource.Id, space.ResourceAsked.Amount, space.ResourceGiven.Resource.Id, space.ResourceGiven.Amount));
            // The loaded merchant reacts to the same clock, so 5 more days take its 30 down to 25.
            Folk.Raise(clock, "OnAmountOfDaysPassed", 5);
            Assert.Equal(25, loaded.TradingCooldown);
        }
    }
}
