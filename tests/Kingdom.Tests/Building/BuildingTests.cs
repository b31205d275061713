/*
 * Checks building logic with no UI. Unlocking the next timeline building pays its
 * ticket-discounted cost and spends the tickets. Builder reports the tickets it consumed. Slot and
 * upgrade levels are bought, boost production and are restored from a save. Deserializing upgrades
 * skips ids the building lacks. An illegal building appears and opens its slot as the villager
 * count changes. Each test builds its town with Fixture: resources first, then assets, then a
 * BuildingOwner with a timeline, and reads results back through the owner.
 */
using System.Collections.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingIllegal;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using UnityEngine;
using Xunit;
using BuildingAsset = Kingdom.Run.Building.Building;

namespace Kingdom.Tests.Building
{
    public class BuildingTests : WorldTest
    {
        [Fact]
        public void UnlockNextBuilding_PaysTheDiscountedCost_SpendsTheTickets_AndMovesTheTimeline()
        {
            TownManager town = Fixture.Town();
            Resource gold = Fixture.Resource("Gold", 100), tickets = Fixture.Resource("Tickets", 5);
            ResourcesOwner resources = Fixture.Resources(town, gold, tickets);
            BuildingAsset mill = Fixture.Building<BuildingAsset>("Mill", new[] { new ResourceCost(gold, 40, true) });
            Builder builderAsset = Fixture.Builder(tickets, 0.1f);
            // The timeline holds the builder and then the Mill. The builder counts as built from
            // the start, and the Mill is next.
            BuildingOwner owner = Fixture.Buildings(town, new[] { builderAsset, mill }, Fixture.Timeline(1, builderAsset, mill));
            BuildingAsset builtBuilding = null;
            // The handler captures the building passed to the static OnBuildingBuilt event.
            BuildingAsset.OnBuildingBuilt += b => builtBuilding = b;

            Assert.True(owner.GetBuildingById("Builder").IsBuilt);
            Assert.Same(owner.GetBuildingById("Mill"), owner.GetNextBuilding());
            owner.Builder.AssignTickets(3);
            // With 3 tickets at 0.1 each, the Mill's cost is 40 × 0.7 = 28.
            Assert.Equal(28, owner.GetBuildingById("Mill").ResourceCosts.Costs[0].Amount);

            owner.UnlockNextBuilding();

            Assert.True(owner.GetBuildingById("Mill").IsBuilt);
            Assert.Same(owner.GetBuildingById("Mill"), builtBuilding);
            // Gold goes from 100 to 72, so the discounted 28 was paid, not 40; Tickets drop from 5
            // to 2.
            Assert.Equal(72, resources.GetResourceById("Gold").CurrentValue);
            Assert.Equal(2, resources.GetResourceById("Tickets").CurrentValue);
            Assert.Equal(0, owner.Builder.AssignedTickets);
            // With the Mill built, the timeline has no next building, and the build count includes
            // both the builder and the Mill.
            Assert.Null(owner.GetNextBuilding());
            Assert.Equal(2, owner.BuildingBuildCount);
        }
    
        [Fact]
        public void UseAssignedTickets_ReportsEveryTicketSpent_WhenTheyWereAllTheOwnedOnes()
        {
            TownManager town = Fixture.Town();
            Resource tickets = Fixture.Resource("Tickets", 3);
            ResourcesOwner resources = Fixture.Resources(town, tickets);
            Builder builderAsset = Fixture.Builder(tickets, 0.1f);
            BuildingOwner owner = Fixture.Buildings(town, new BuildingAsset[] { builderAsset }, Fixture.Timeline(1, builderAsset));
            // The value starts at −1 so the assertion can tell "never raised" apart from a
            // reported 0.
            int consumed = -1;
            System.Action<int> onConsumed = n => consumed = n;
            Builder.OnTicketsConsumed += onConsumed;

            owner.Builder.AssignTickets(3);
            owner.Builder.UseAssignedTickets();
            // The handler is removed straight after, so the static event no longer writes into
            // this test's local.
            Builder.OnTicketsConsumed -= onConsumed;

            // All 3 owned tickets were assigned and used, so the event reports 3 and the stock
            // drops to 0.
            Assert.Equal(3, consumed);
            Assert.Equal(0, resources.GetResourceById("Tickets").CurrentValue);
        }
    
        [Fact]
        public void SlotAndUpgradeLevels_AreBoughtAndBoost_ThenComeBackFromTheSave()
        {
            TownManager town = Fixture.Town();
            Resource gold = Fixture.Resource("Gold", 100), tickets = Fixture.Resource("Tickets", 0);
            ResourcesOwner resources = Fixture.Resources(town, gold, tickets);
            Builder builder = Fixture.Builder(tickets, 0.1f);
            // The Mill's second slot costs 30 Gold to unlock; the first has no cost.
            BuildingAsset mill = Fixture.Building<BuildingAsset>("Mill", null, Fixture.Slot(), Fixture.Slot(new ResourceCost(gold, 30, false)));
            World.Set(mill.BuildingUpgrades, "refUpgrades", new BuildingUpgrade[] { Fixture.Upgrade("Efficiency", gold, (20, 0.5f), (200, 1f)) });
            BuildingOwner owner = Fixture.Buildings(town, new[] { builder, mill }, Fixture.Timeline(2, builder, mill));
            BuildingAsset runMill = owner.GetBuildingById("Mill");
            BuildingUpgrade efficiency = runMill.BuildingUpgrades.Upgrades["Efficiency"];

            // Unlocking the slot spends 30 (100 → 70) and the first upgrade level spends 20 (→
            // 50). At 50 Gold the second level's 200 fails and spends nothing.
            Assert.True(runMill.BuildingSlots[1].TryUnlock());
            Assert.True(efficiency.UpgradeLevels[0].TryUnlock());
            Assert.False(efficiency.UpgradeLevels[1].TryUnlock());
            Assert.Equal(50, resources.GetResourceById("Gold").CurrentValue);
            Assert.Equal(0, efficiency.CurrentLevel);
            // Owning level 0 (+0.5) raises the production boost to 1.5.
            Assert.Equal(1.5f, runMill.BuildingUpgrades.GetProductionAtIndex(0).BoostProductionPercentage);

            // The save is taken before the level is locked again, so it records level 0.
            var save = (BuildingOwner.BuildingOwnerSerialized)owner.Serialize();
            // Locking level 0 puts CurrentLevel at −1 and the boost back to 1, so only the save
            // can restore them.
            efficiency.UpgradeLevels[0].Lock();
            Assert.Equal(-1, efficiency.CurrentLevel);
            Assert.Equal(1f, runMill.BuildingUpgrades.GetProductionAtIndex(0).BoostProductionPercentage);

            BuildingOwner loaded = ScriptableObject.CreateInstance<BuildingOwner>();
            // A fresh BuildingOwner becomes the town's BuildingOwner before it copies the assets
            // and then runs Init and Deserialize with the save, in that order.
            World.Set(town, "<BuildingOwner>k__BackingField", loaded);
            loaded.Copy(owner);
            loaded.Init(save);
            loaded.Deserialize(save);
            BuildingAsset loadedMill = loaded.GetBuildingById("Mill");
            Assert.True(loadedMill.IsBuilt);
            Assert.False(loadedMill.BuildingSlots[1].IsLocked);
            Assert.Equal(0, loadedMill.BuildingUpgrades.Upgrades["Efficiency"].CurrentLevel);
            // The timeline's level comes back as 2, the value given by Fixture.Timeline.
            Assert.Equal(2, loaded.BuildingsTimelines[0].CurrentBuildingLevel);
            // Gold is still 50, so restoring the slot and the upgrade from the save charges
            // nothing again.
            Assert.Equal(50, resources.GetResourceById("Gold").CurrentValue);
        }
    
        [Fact]
        public void A_saved_upgrade_the_building_no_longer_has_is_skipped_and_the_later_ones_still_load()
        {
            TownManager town = Fixture.Town();
            Resource gold = Fixture.Resource("Gold", 100), tickets = Fixture.Resource("Tickets", 0);
            Fixture.Resources(town, gold, tickets);
            Builder builder = Fixture.Builder(tickets, 0.1f);
            BuildingAsset mill = Fixture.Building<BuildingAsset>("Mill", null, Fixture.Slot());
            World.Set(mill.BuildingUpgrades, "refUpgrades", new BuildingUpgrade[] { Fixture.Upgrade("Efficiency", gold, (20, 0.5f), (200, 1f)) });
            BuildingUpgrades upgrades = Fixture.Buildings(town, new[] { builder, mill }, Fixture.Timeline(2, builder, mill)).GetBuildingById("Mill").BuildingUpgrades;

            // "Recycling" is not an upgrade of the Mill and is listed first. "Efficiency" after it
            // must still be restored.
            upgrades.Deserialize(new BuildingUpgrades.BuildingUpgradesSerialized { UpgradesSerialized = new[] {
                new BuildingUpgrade.BuildingUpgradeSerialized { Id = "Recycling", Level = 0 },
                new BuildingUpgrade.BuildingUpgradeSerialized { Id = "Efficiency", Level = 0 } } });

            Assert.Equal(0, upgrades.Upgrades["Efficiency"].CurrentLevel);
        }
    
        [Fact]
        public void IllegalBuilding_BuildsItselfAtItsVillagerLimit_AndItsSlotFollowsThePopulation()
        {
            TownManager town = Fixture.Town();
            Resource tickets = Fixture.Resource("Tickets", 0);
            Fixture.Resources(town, tickets);
            Builder builder = Fixture.Builder(tickets, 0.1f);
            // The slot starts locked and needs 4 villagers to open.
            var slot = World.Set(World.Set(new BuildingIllegalSlot(null), "isLocked", true), "villagersNeeded", 4);
            IllegalBuilding tavern = Fixture.Building<IllegalBuilding>("Tavern", null, slot);
            // The tavern is keyed by 3 in the illegal-building list, and the assertions below show
            // it built at the third villager.
            BuildingOwner owner = Fixture.Buildings(town, new BuildingAsset[] { builder }, new SortedList<int, IllegalBuilding> { { 3, tavern } }, Fixture.Timeline(1, builder));
            BuildingAsset runTavern = owner.GetBuildingById("Tavern");
            var villagers = town.VillagerOwner.LivingVillagers;
            // Adding to LivingVillagers alone raises nothing, so each arrival also invokes the
            // owner's OnVillagerListChanged delegate.
            void Arrive() { villagers.Add(ScriptableObject.CreateInstance<Kingdom.Run.Villager.Villager>()); World.Get<System.Action>(town.VillagerOwner, "OnVillagerListChanged")(); }

            Assert.True(owner.IsAnIllegalBuilding(tavern));
            Arrive(); Arrive();
            // With 2 villagers the tavern is not built yet.
            Assert.False(runTavern.IsBuilt);
            Arrive();
            Assert.True(runTavern.IsBuilt);
            // At 3 villagers the tavern is built, but its slot stays locked below 4.
            Assert.True(runTavern.BuildingSlots[0].IsLocked);
            Arrive();
            // The fourth villager opens the slot.
            Assert.False(runTavern.BuildingSlots[0].IsLocked);
            villagers.RemoveAt(0);
            World.Get<System.Action>(town.VillagerOwner, "OnVillagerListChanged")();
            // Dropping back to 3 locks the slot again, while the tavern itself is not asserted on
            // again.
            Assert.True(runTavern.BuildingSlots[0].IsLocked);
        }
    }
}
