/*
 * Tests the random encounters between villagers. A helper builds a social relation owner whose
 * decision nodes are set so that an encounter goes to strangers, keeps no relation, grows one, and
 * then makes a positive friendship. One test lets the clock's day events pick a pair of villagers
 * and checks that both sides get a level 1 friendship. The other calls LaunchEncounter on an
 * existing friendship and checks how its level moves and when Cheerful is added.
 */
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;
using UnityEngine;
using Xunit;

using Kind = Kingdom.Run.Villager.SocialRelation.SocialRelationOwner.EnumCategory;
using Node = Kingdom.Run.Villager.SocialRelation.SocialRelationOwner.EnumNodeType;
using Sex = Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex;

namespace Kingdom.Tests.Villager
{
    public class EncounterTests : WorldTest
    {
        /// <summary>
        /// A node outcome with a chance, 1 unless given.
        /// </summary>
        private static SocialRelationNodeChance Chance(Node result, float chance = 1f) => World.Set(World.Set(new SocialRelationNodeChance(), "result", result), "percentageChance", chance);

        private static SocialRelationNodeAffinity Affinity(Node result, float needed) => World.Set(World.Set(new SocialRelationNodeAffinity(), "result", result), "affinityNeeded", needed);

        /// <summary>
        /// A relation category whose levels are RelationTrait assets named by the ids, in order. In
        /// the helper below Acquaintance is level 1 and Friend, the last one, is level 2.
        /// </summary>
        private static SocialRelationCategory Category(Kind category, params string[] levels) =>
            World.Set(World.Set(new SocialRelationCategory(), "category", category), "trait", levels.Select(id => World.Set(ScriptableObject.CreateInstance<RelationTrait>(), "id", id)).ToList());

        /// <summary>
        /// The town's social relation owner, copied and initialised as TownManager.Init does: an
        /// encounter every 3 days once the town has 3 villagers; strangers meet, and grow fond of each other from an affinity of 0.1.
        /// </summary>
        private static SocialRelationOwner Encounters(TownManager town, Node grow = Node.GrowRelationPositive)
        {
            SocialRelationOwner template = World.Set(ScriptableObject.CreateInstance<SocialRelationOwner>(), "encounterNeededVillagerCount", 3);
            SocialRelationCategory friendship = Category(Kind.Friendship, "Acquaintance", "Friend");
            // Cheerful is the friendship's positive trait, and per the theory's data it reaches
            // both friends only when a level 2 friendship grows positive.
            World.Set(friendship, "randomPositivetrait", new List<Trait> { Folk.Trait("Cheerful", 5) });
            World.Set(template, "socialRelationCategory", new List<SocialRelationCategory> { friendship });
            World.Set(template, "encounterFrequency", new List<EncounterFrequency> { World.Set(World.Set(new EncounterFrequency(), "villagerCount", 50), "dayCount", 3) });
            // Neighbours' family and coworkers get chance 0, so the partner type used in these
            // tests is Others.
            World.Set(template, "node1PartnerType", new[] { Chance(Node.TypeNeighboursFamily, 0), Chance(Node.TypeCoworkers, 0), Chance(Node.TypeOthers) });
            World.Set(template, "node2RelationExist", new[] { Chance(Node.KeepNoRelation) });
            World.Set(template, "node3AddTempTraitOrGrowRelation", new[] { Chance(Node.GrowRelation) });
            // Both growth nodes need no affinity and carry the same outcome, so the theory's grow
            // argument sets the direction.
            World.Set(template, "node5GrowRelationType", new[] { Affinity(grow, 0f), Affinity(grow, 0f) });
            World.Set(template, "node6NewRelationType", new[] { Affinity(Node.NewRelationPositive, 0.1f), Affinity(Node.NewRelationNegative, 0f) });
            World.Set(template, "node7NewPositiveRelationType", new[] { Chance(Node.NewPositiveRelationTowardFriendship) });
            SocialRelationOwner owner = ScriptableObject.CreateInstance<SocialRelationOwner>();
            owner.Copy(template);
            Folk.Prop(town, "SocialRelationOwner", owner);
            owner.Init();
            return owner;
        }

        /// <summary>
        /// Every villager is a 30-year-old female single made by Folk.Single.
        /// </summary>
        private static Run.Villager.Villager[] Villagers(params string[] ids) => ids.Select(id => Folk.Single(id, 30, true, Sex.Both)).ToArray();

        [Fact]
        public void Every_few_days_two_strangers_of_the_town_meet_and_become_acquainted()
        {
            TimeManager clock = Folk.Clock();
            TownManager town = Folk.Kingdom();
            Folk.Affinity(town);
            Encounters(town);
            Run.Villager.Villager[] villagers = Villagers("Ann", "Bob", "Cid");
            // Fixes Unity's random seed, so the same pair meets on every run.
            UnityEngine.Random.InitState(7);

            // Two days pass with no encounter, and the third, matching the 3-day frequency, makes
            // one.
            Folk.Raise(clock, "OnDayChanged");
            Folk.Raise(clock, "OnDayChanged");
            Assert.All(villagers, villager => Assert.Empty(villager.SocialRelations.Relations));
            Folk.Raise(clock, "OnDayChanged");

            Run.Villager.Villager[] met = villagers.Where(villager => villager.SocialRelations.Relations.Count > 0).ToArray();
            // Exactly two of the three villagers met, and each sees the other as a level 1 friend.
            Assert.Equal(2, met.Length);
            Relation relation = Assert.Single(met[0].SocialRelations.Relations);
            Assert.Same(met[1], relation.GetOtherVillager());
            Assert.Equal((Kind.Friendship, 1), (relation.Category, relation.Level));
            Assert.Equal((Kind.Friendship, 1), (met[1].SocialRelations.GetRelationWith(met[0]).Category, met[1].SocialRelations.GetRelationWith(met[0]).Level));
            // The relation trait's id is the level name followed by both ids, for example
            // AcquaintanceAnnBob.
            Assert.True(met[0].TraitsOwner.HasTrait("Acquaintance" + met[0].Id + met[1].Id));
        }

        /// <summary>
        /// Level 1 grows to 2 with no cheer. Level 2 is the top level, so a positive growth keeps 2
        /// and cheers both. A negative growth from 2 drops to 1.
        /// </summary>
        [Theory]
        [InlineData(1, Node.GrowRelationPositive, 2, false)]
        [InlineData(2, Node.GrowRelationPositive, 2, true)]
        [InlineData(2, Node.GrowRelationNegative, 1, false)]
        public void Friends_who_meet_again_grow_closer_or_apart_and_the_closest_only_cheer_up(int level, Node grow, int expectedLevel, bool cheered)
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            Folk.Affinity(town);
            SocialRelationOwner owner = Encounters(town, grow);
            Run.Villager.Villager[] pair = Villagers("Ann", "Bob");
            // The friendship is made on both sides at the same level, so both sides can be checked
            // after the encounter.
            pair[0].SocialRelations.NewRelation(pair[1], Kind.Friendship, false, level);
            pair[1].SocialRelations.NewRelation(pair[0], Kind.Friendship, true, level);

            owner.LaunchEncounter(pair[0], pair[1]);

            Assert.Equal(expectedLevel, pair[0].SocialRelations.GetRelationWith(pair[1]).Level);
            Assert.Equal(expectedLevel, pair[1].SocialRelations.GetRelationWith(pair[0]).Level);
            Assert.Equal(cheered, pair[0].TraitsOwner.HasTrait("Cheerful") && pair[1].TraitsOwner.HasTrait("Cheerful"));
        }
    }
}
