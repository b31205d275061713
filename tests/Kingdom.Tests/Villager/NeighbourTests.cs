/*
 * Checks that a neighbour's villager is built outside the town and joins it only on Recruit, after
 * which the neighbour holds a new villager. The first test reads town membership, aging, XP gain,
 * living villagers, peasant gold production and the Health service before and after recruiting.
 * The second reads a villager-count tracker named InTown through the same step.
 */
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Neighbourhood.Neighbour;
using Kingdom.Run.Resource;
using Kingdom.Run.Objective;
using Kingdom.Run.Town;
using Kingdom.Run.TrackedData;
using Kingdom.Run.TrackedData.DataTracker;
using Kingdom.Run.TrackedData.DataTracker.VillagerDataTracker;
using Kingdom.Run.Villager;
using UnityEngine;
using Xunit;
using VillagerAsset = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Villager
{
    public class NeighbourTests : WorldTest
    {
        [Fact]
        public void A_neighbour_lives_outside_the_town_until_recruited_and_is_then_replaced()
        {
            TownManager town = Templates.Town();
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), Templates.Villager("Adult", new Vector2Int(20, 20), female: true));
            // A neighbourhood manager with an empty neighbours owner is installed before any
            // neighbour is initialised.
            Folk.Prop(new GameObject("Neighbourhood").AddComponent<NeighbourhoodManager>(), "NeighbourOwner", ScriptableObject.CreateInstance<NeighboursOwner>());
            Neighbour neighbour = ScriptableObject.CreateInstance<Neighbour>();
            // The neighbour is copied from a template whose villager pattern is a 40-year-old man,
            // then initialised, which creates its villager.
            neighbour.Copy(World.Set(ScriptableObject.CreateInstance<Neighbour>(), "villagerPattern", Templates.Villager("Stranger", new Vector2Int(40, 40), female: false)));
            neighbour.Init();
            VillagerAsset bob = neighbour.Villager;
            Resource gold = town.ResourcesOwner.GetResourceById("Gold");

            Assert.True(bob.IsInitialized);
            // The new villager is initialised but is not in town, not aging and not gaining XP,
            // and it is kept out of the living villagers.
            Assert.False(bob.IsInTown || bob.Identity.PhysicalIdentity.PhysicalAging.IsAging || bob.Citizen.IsGainingXPOverTime);
            Assert.DoesNotContain(bob, owner.LivingVillagers);
            // Before recruiting, peasant gold production is 60 and Health is 2.
            Assert.Equal((60, 2f), (gold.ResourceProduction.GetPeasantProduction(), town.ServicesOwner.GetServiceById("Health").CurrentValue));

            // Recruit returns the neighbour's current villager.
            Assert.Same(bob, neighbour.Recruit());

            Assert.True(bob.IsInTown && bob.Identity.PhysicalIdentity.PhysicalAging.IsAging && bob.Citizen.IsGainingXPOverTime);
            Assert.Equal(new[] { "Ann", "Bob" }, owner.LivingVillagers.Select(villager => villager.Identity.FirstName));
            // After recruiting, both values double, to 120 and 4.
            Assert.Equal((120, 4f), (gold.ResourceProduction.GetPeasantProduction(), town.ServicesOwner.GetServiceById("Health").CurrentValue));
            // The neighbour now holds a different villager, which is again outside the town.
            Assert.NotSame(bob, neighbour.Villager);
            Assert.False(neighbour.Villager.IsInTown);
        }

        [Fact]
        public void The_count_of_villagers_in_town_leaves_out_a_new_neighbour_until_recruited()
        {
            Templates.Town();
            Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), Templates.Villager("Adult", new Vector2Int(20, 20), female: true));
            Folk.Prop(new GameObject("Neighbourhood").AddComponent<NeighbourhoodManager>(), "NeighbourOwner", ScriptableObject.CreateInstance<NeighboursOwner>());
            FloatDataTracker inTown = World.Set(ScriptableObject.CreateInstance<VillagerCurrentlyWithTraitDataTracker>(), "id", "InTown");
            TrackedDataManager tracked = new GameObject("TrackedDataManager").AddComponent<TrackedDataManager>();
            // The tracked data manager has only the InTown tracker and no objectives.
            World.Set(tracked, "refDataTrackersOwner", World.Set(ScriptableObject.CreateInstance<DataTrackersOwner>(), "dataTrackers", new[] { inTown }));
            World.Set(tracked, "refObjectivesOwner", World.Set(ScriptableObject.CreateInstance<ObjectivesOwner>(), "objectives", new Objective[0]));
            tracked.Init();
            // The run starts after the trackers are initialised and before any listener
            // subscribes.
            Kingdom.Tests.Town.TownWorld.StartRun();
            // A no-op listener is subscribed; the assertions read CurrentValue directly.
            inTown.SubscribeOnValueChanged(() => { });

            Neighbour neighbour = ScriptableObject.CreateInstance<Neighbour>();
            neighbour.Copy(World.Set(ScriptableObject.CreateInstance<Neighbour>(), "villagerPattern", Templates.Villager("Stranger", new Vector2Int(40, 40), female: false)));
            neighbour.Init();
            // Creating and initialising the neighbour leaves the tracker at 0.
            Assert.Equal(0, inTown.CurrentValue);

            neighbour.Recruit();
            // Recruiting raises it to 1.
            Assert.Equal(1, inTown.CurrentValue);
        }
    }
}
