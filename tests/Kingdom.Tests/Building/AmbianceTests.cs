/*
 * Builds a town with a builder and a two-slot workshop, then puts two workers in its slots to
 * check how their social relation shapes the building's ambiance. Each worker's relation trait
 * gives a sympathy index. The building's ambiance formula sums its workers' indices and scales
 * them. The result both picks the ambiance state and is added to the production time. The second
 * test ends the relation, then swaps and removes a colleague, and each time expects the ambiance
 * to fall back to zero and the nonexistent state.
 */
using System.Collections.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using UnityEngine;
using Xunit;
using BuildingAsset = Kingdom.Run.Building.Building;
using Resident = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Building
{
    public class AmbianceTests : WorldTest
    {
        /// <summary>
        /// A built workshop with two worker slots whose production time is BaseTime (30) + AmbianceBonus, its
        /// ambiance being the workers' total sympathy * BaseTime / 60, Good below -5 and Bad above 5. Friends work
        /// 10% faster, enemies 10% slower, a mentor and student 2% slower.
        /// </summary>
        static BuildingAsset Workshop(TownManager town)
        {
            // Both resources start at zero. Tools are what the workshop produces, and tickets go
            // to the builder.
            Resource tickets = Fixture.Resource("Tickets", 0), tools = Fixture.Resource("Tools", 0);
            Fixture.Resources(town, tickets, tools);
            BuildingAsset workshop = Fixture.Building<BuildingAsset>("Workshop", null, Fixture.Slot(), Fixture.Slot());
            Fixture.Formula(workshop.BuildingEffects.ProductionsEffects, "timeToProduceFormula", "BaseTime + AmbianceBonus");
            // The workshop's only production makes one tool per cycle through the formula
            // "BaseResource".
            World.Set(workshop.BuildingEffects.ProductionsEffects, "productionsEffects", new BuildingProductionEffect[] { World.Set(new ProduceResourceWithStatBonusEffect(), "resourcesProduce", new[] { Fixture.Formula(World.Set(new ResourceAmountWithBonus(), "baseResourceProduced", new ResourceAmount(tools, 1)), "amountProducedFormula", "BaseResource") }) });
            World.Set(workshop, "buildingProfile", World.Set(new BuildingProfile(), "buildingPrimarySkill", Crafting));
            BuildingAmbiance ambiance = Fixture.Formula(ScriptableObject.CreateInstance<BuildingAmbiance>(), "formula", "WorkersΣIndicesSympathies * BaseTime / BaseValue");
            // BaseValue is a custom parameter of 60, so the ambiance is the summed sympathy times
            // 30 / 60, which is half the sum.
            World.Set(World.Get<Kingdom.Application.Formula.Formula>(ambiance, "formula"), "customParameters", new List<Kingdom.Application.Formula.Formula.CustomParameter> { new("BaseValue", 60) });
            World.Set(ambiance, "badAmbianceLimit", 5f);
            World.Set(ambiance, "goodAmbianceLimit", -5f);
            World.Set(workshop, "buildingAmbiance", ambiance);
            SocialRelationOwner relations = ScriptableObject.CreateInstance<SocialRelationOwner>();
            World.Set(relations, "socialRelationCategory", new List<SocialRelationCategory> { Category(SocialRelationOwner.EnumCategory.Friendship, -0.1f), Category(SocialRelationOwner.EnumCategory.Enmity, 0.1f), Category(SocialRelationOwner.EnumCategory.Mentorship, 0.02f) });
            // The town's relation owner is replaced, through the property's backing field, with
            // one that holds the three categories.
            World.Set(town, "<SocialRelationOwner>k__BackingField", relations);
            Builder builder = Fixture.Builder(tickets, 0.1f);
            // The workshop returned is the one held by the town's buildings, found again by its
            // id.
            return Fixture.Buildings(town, new[] { builder, workshop }, Fixture.Timeline(2, builder, workshop)).GetBuildingById("Workshop");
        }

        /// <summary>A relation category of one level whose trait changes the production time by the given part.</summary>
        static SocialRelationCategory Category(SocialRelationOwner.EnumCategory category, float prodBonus)
        {
            RelationTrait trait = World.Set(ScriptableObject.CreateInstance<RelationTrait>(), "id", category.ToString());
            World.Set(trait, "refTraitEffects", new TraitEffect[] { World.Set(new AffectProdTraitEffect(), "prodBonusAmount", prodBonus) });
            return World.Set(World.Set(new SocialRelationCategory(), "category", category), "trait", new List<RelationTrait> { trait });
        }

        /// <summary>
        /// A float stat from 0 to 10 that serves as the workshop's primary skill; workers start it
        /// at 0.
        /// </summary>
        static readonly Kingdom.Run.Stat.Stat Crafting = Fixture.Stat<Kingdom.Run.Stat.FloatStat>("Crafting", new Vector2(0, 10));

        static Resident Worker(string id)
        {
            Resident villager = Fixture.Worker(id, Fixture.Start(Crafting, 0));
            // Relations are initialised with their owner before any relation is added, and then
            // the worker joins the living villagers.
            villager.SocialRelations.Init(villager);
            TownManager.Instance.VillagerOwner.LivingVillagers.Add(villager);
            return villager;
        }

        static void Relate(Resident first, Resident second, SocialRelationOwner.EnumCategory category)
        {
            // The relation is added on both sides, so each worker gets a sympathy index and both
            // indices count in the sum.
            first.SocialRelations.NewRelation(second, category, false);
            second.SocialRelations.NewRelation(first, category, false);
        }

        /// <summary>
        /// In each row the sympathy is the trait's part times 100, and both workers have it.
        /// Friendship gives -10 + -10 = -20, times 30 / 60 = -10, which is below -5 so Good, and
        /// the time is 30 - 10 = 20. Enmity gives 10, which is above 5 so Bad, and the time is 40.
        /// Mentorship gives 2 + 2 = 4, halved to 2, so Neutral, and the time is 32.
        /// </summary>
        [Theory]
        [InlineData(SocialRelationOwner.EnumCategory.Friendship, -10, BuildingAmbiance.AmbianceState.Good, 20)]
        [InlineData(SocialRelationOwner.EnumCategory.Enmity, 10, BuildingAmbiance.AmbianceState.Bad, 40)]
        [InlineData(SocialRelationOwner.EnumCategory.Mentorship, 2, BuildingAmbiance.AmbianceState.Neutral, 32)]
        public void Colleagues_relations_make_the_ambiance_that_changes_the_production_time(SocialRelationOwner.EnumCategory category, int sympathy, BuildingAmbiance.AmbianceState state, int productionTime)
        {
            TownManager town = Fixture.Town();
            BuildingAsset workshop = Workshop(town);
            Resident ann = Worker("Ann"), bob = Worker("Bob");
            Relate(ann, bob, category);
            WorkerSlot annSlot = (WorkerSlot)workshop.BuildingSlots[0];

            annSlot.ChangeVillager(ann);
            // Alone in the workshop, Ann has no colleague, so there is no ambiance yet.
            Assert.Equal(BuildingAmbiance.AmbianceState.Nonexistent, annSlot.WorkerSlotAmbiance.GetWorkerWithColleagueAmbiance());
            workshop.BuildingSlots[1].ChangeVillager(bob);

            // This is Ann's own index only, before it is summed with Bob's.
            Assert.Equal(sympathy, annSlot.WorkerSlotAmbiance.GetWorkerSympathyIndices());
            float ambiance = workshop.BuildingAmbiance.FindAmbianceData();
            Assert.Equal(sympathy, ambiance);
            Assert.Equal(state, workshop.BuildingAmbiance.GetAmbianceState(ambiance));
            // The production time is read from the second slot's gauge.
            Assert.Equal(productionTime, workshop.BuildingSlots[1].GaugeCompleteTime);
        }

        [Fact]
        public void The_ambiance_is_gone_when_the_colleagues_relation_ends_or_a_colleague_leaves()
        {
            TownManager town = Fixture.Town();
            BuildingAsset workshop = Workshop(town);
            Resident ann = Worker("Ann"), bob = Worker("Bob"), cid = Worker("Cid");
            Relate(ann, bob, SocialRelationOwner.EnumCategory.Friendship);
            Relate(ann, cid, SocialRelationOwner.EnumCategory.Enmity);
            WorkerSlot annSlot = (WorkerSlot)workshop.BuildingSlots[0];
            annSlot.ChangeVillager(ann);
            workshop.BuildingSlots[1].ChangeVillager(bob);

            // Removing the relation from Ann's side alone is enough for the ambiance to disappear.
            ann.SocialRelations.RemoveRelation(bob, false);
            Assert.Equal(BuildingAmbiance.AmbianceState.Nonexistent, annSlot.WorkerSlotAmbiance.GetWorkerWithColleagueAmbiance());
            Assert.Equal(0, workshop.BuildingAmbiance.FindAmbianceData());

            workshop.BuildingSlots[1].ChangeVillager(cid);
            // Cid, Ann's enemy, replaces Bob, and the bad ambiance appears again.
            Assert.Equal(BuildingAmbiance.AmbianceState.Bad, annSlot.WorkerSlotAmbiance.GetWorkerWithColleagueAmbiance());
            // Emptying the slot with null leaves Ann alone, with zero ambiance and no state.
            workshop.BuildingSlots[1].ChangeVillager(null);
            Assert.Equal(0, workshop.BuildingAmbiance.FindAmbianceData());
            Assert.Equal(BuildingAmbiance.AmbianceState.Nonexistent, annSlot.WorkerSlotAmbiance.GetWorkerWithColleagueAmbiance());
        }
    }
}
