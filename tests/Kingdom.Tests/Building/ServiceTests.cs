/*
 * Drives town services through their owner and through a worker in a service building. The tests
 * check the summed value, its clamp and step keys, timed changes, save and load, and needs. Each
 * source, such as a building id or an event name, keeps its own running amount on top of the
 * service's start value. FinalValue is the clamped result that buildings and needs move.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Resource;
using Kingdom.Run.Service;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using UnityEngine;
using Xunit;
using BuildingAsset = Kingdom.Run.Building.Building;

namespace Kingdom.Tests.Building
{
    public class ServiceTests : WorldTest
    {
        [Fact]
        public void ServiceValue_SumsItsSources_ClampsToBoundary_MovesSteps_AndTimedChangesExpire()
        {
            TownManager town = Fixture.Town();
            Service health = Fixture.Service("Health", 20);
            ServicesOwner owner = Fixture.Services(town, health);
            Service service = owner.GetServiceById("Health");
            int decreases = 0;
            service.OnStepDecreased += () => decreases++;

            // 20 + 40 = 60 puts the service on step key 50.
            owner.ChangeServiceValue("Health", 40, "Church");
            Assert.Equal(50, service.CurrentStepKey);
            // Church's amount accumulates to 100, so CurrentValue is 120 while FinalValue stays at
            // the bound of 100.
            owner.ChangeServiceValue("Health", 60, "Church");
            Assert.Equal(120, service.CurrentValue);
            Assert.Equal(100, service.FinalValue);

            // Church back at 0 plus a 15-point event lasting 3 days gives 35. The event still
            // holds after 2 days and is gone after 4, leaving 20 on step 0, with one step decrease
            // raised by then.
            owner.ChangeServiceValue("Health", -100, "Church");
            owner.ChangeServiceValue("Health", 15, "Event", duration: 3);
            Assert.Equal(35, service.FinalValue);
            Fixture.PassDays(2);
            Assert.Equal(35, service.FinalValue);
            Fixture.PassDays(2);
            Assert.Equal(20, service.FinalValue);
            Assert.Equal(0, service.CurrentStepKey);
            Assert.Equal(1, decreases);

            owner.ChangeServiceValue("Health", 45, "Church");
            // On top of the base 20, only Church's 45 is saved, so the loaded service shows 65,
            // the same source amount and step key 50.
            var save = owner.Serialize();
            ServicesOwner loaded = Fixture.Services(town, health);
            loaded.Deserialize(save);
            Assert.Equal(65, loaded.GetServiceById("Health").FinalValue);
            Assert.Equal(45, loaded.GetServiceById("Health").GetSourceAmount("Church"));
            Assert.Equal(50, loaded.GetServiceById("Health").CurrentStepKey);
        }
    
        [Fact]
        public void AServiceSavedAtZero_LoadsAtZero()
        {
            TownManager town = Fixture.Town();
            Service health = Fixture.Service("Health", 20);
            ServicesOwner owner = Fixture.Services(town, health);
            // −20 takes Health from 20 to exactly 0, and the load must keep both the value and the
            // step at 0.
            owner.ChangeServiceValue("Health", -20, "Church");

            ServicesOwner loaded = Fixture.Services(town, health);
            loaded.Deserialize(owner.Serialize());

            Assert.Equal((0f, 0), (loaded.GetServiceById("Health").FinalValue, loaded.GetServiceById("Health").CurrentStepKey));
        }

        [Fact]
        public void WorkerOfAServiceBuilding_CoversTheServiceBySkill_UntilHeLeaves_AndNeedsAddOnce()
        {
            TownManager town = Fixture.Town();
            Resource tickets = Fixture.Resource("Tickets", 0);
            Fixture.Resources(town, tickets);
            Service faithAsset = Fixture.Service("Faith", 60);
            ServicesOwner services = Fixture.Services(town, faithAsset);
            Stat praying = Fixture.Stat<FloatStat>("Praying", new Vector2(0, 10));
            BuildingAsset church = Fixture.Building<BuildingAsset>("Church", null, Fixture.Slot());
            World.Set(church, "buildingProfile", World.Set(new BuildingProfile(), "buildingPrimarySkill", praying));
            var amount = new AffectServiceBuildingEffect.ServiceAmountWithBonus();
            World.Set(amount, "serviceAffected", faithAsset);
            World.Set(amount, "baseServiceAmount", 10);
            // With Praying on 0–10 this bonus runs from 0 to 4. A skill of 5 gives 2, so the
            // formula gives 10 + 2 = 12.
            World.Set(amount, "bonusServiceAmountRange", new Vector2Int(0, 4));
            World.Set(amount, "statBonus", praying);
            Fixture.Formula(amount, "amountProducedFormula", "BaseService + Skill1Bonus");
            World.Set(church.BuildingEffects.ProductionsEffects, "productionsEffects", new BuildingProductionEffect[] { World.Set(new AffectServiceBuildingEffect(), "servicesAffected", new[] { amount }) });
            Builder builder = Fixture.Builder(tickets, 0.1f);
            BuildingSlot slot = Fixture.Buildings(town, new[] { builder, church }, Fixture.Timeline(2, builder, church)).GetBuildingById("Church").BuildingSlots[0];
            Service faith = services.GetServiceById("Faith");

            Assert.True(faith.Activated);
            // One production lowers Faith by 12, from 60 to 48. The next 30 days leave it at 48
            // because the worker's amount is held, not added again, and removing the worker gives
            // the 12 back.
            slot.ChangeVillager(Fixture.Worker("Ann", Fixture.Start(praying, 5)));
            Fixture.PassDays(30);
            Assert.Equal(48, faith.FinalValue);
            Fixture.PassDays(30);
            Assert.Equal(48, faith.FinalValue);
            slot.ChangeVillager(null);
            Assert.Equal(60, faith.FinalValue);

            var needs = new QuantifiedService[] { World.Set(World.Set(new QuantifiedService(), "service", faithAsset), "serviceAmount", 5f) };
            var needer = new ServicesNeeder();
            // Enabling the same needs twice under one key counts them once, giving 60 + 5 = 65;
            // disabling takes the 5 off again.
            needer.EnableNeeds(needs, "Villagers");
            needer.EnableNeeds(needs, "Villagers");
            Assert.Equal(65, faith.FinalValue);
            needer.DisableNeeds(needs, "Villagers");
            Assert.Equal(60, faith.FinalValue);
        }
    }
}
