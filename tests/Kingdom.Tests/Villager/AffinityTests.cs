/*
 * Checks CoupleAffinityCalculation.GetAffinity between two single peasants in a town with Folk's
 * affinity settings. It checks that the sum comes out the same in both directions, and how Bob's
 * orientation and his opinion of fishing lower it.
 */
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Affinity;
using Kingdom.Run.Villager.Identity;
using Xunit;

using Sex = Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex;

namespace Kingdom.Tests.Villager
{
    public class AffinityTests : WorldTest
    {
        /// <summary>Ann (30, likes fishing, into men) and Bob (33), both peasants, in a town with the default affinity settings.</summary>
        private static (Run.Villager.Villager ann, Run.Villager.Villager bob) Pair(Sex bobOrientation, bool bobLikesFishing = true)
        {
            TownManager town = Folk.Kingdom();
            Folk.Affinity(town);
            // Only fishing is given as a topic, so it is the only interest the two can share.
            Run.Villager.Villager ann = Folk.Single("Ann", 30, true, Sex.Male, ("Fishing", true));
            Run.Villager.Villager bob = Folk.Single("Bob", 33, false, bobOrientation, ("Fishing", bobLikesFishing));
            return (ann, bob);
        }

        [Fact]
        public void Two_villagers_affinity_adds_up_every_bonus_and_malus_from_both_sides()
        {
            Folk.Clock();
            (Run.Villager.Villager ann, Run.Villager.Villager bob) = Pair(Sex.Female);
            // Ann's extra bonus is stored under Bob's id.
            ann.AffinitiesOwner.AffinityBonuses["Bob"] = 0.1f;

            // base 0.2 + class 0.05 + age 0.04 + charisma 2 x 0.0005 - morale 2 x 0.05 + Ann's bonus 0.1
            // + same interest counted from both sides 2 x 0.0425 + mutual agreement 0.025
            Assert.Equal(0.401f, CoupleAffinityCalculation.GetAffinity(ann, bob), 4);
            // Swapping the arguments must give the same total, so Ann's one-sided bonus is counted
            // whichever villager is passed first.
            Assert.Equal(0.401f, CoupleAffinityCalculation.GetAffinity(bob, ann), 4);
        }

        [Theory]
        [InlineData(Sex.Both, true, 0.301f)]
        [InlineData(Sex.Male, true, 0.051f)]
        [InlineData(Sex.Female, false, 0.096f)]
        [InlineData(Sex.Male, false, 0f)]
        public void Mismatched_orientation_and_opinions_lower_affinity_down_to_zero(Sex bobOrientation, bool bobLikesFishing, float expected)
        {
            Folk.Clock();
            (Run.Villager.Villager ann, Run.Villager.Villager bob) = Pair(bobOrientation, bobLikesFishing);

            // Without Ann's bonus, a full match gives 0.301. Bob being into men costs 0.25
            // (0.051). Disliking fishing gives 0.096. With both at once the expected value is 0.
            Assert.Equal(expected, CoupleAffinityCalculation.GetAffinity(ann, bob), 4);
        }
    }
}
