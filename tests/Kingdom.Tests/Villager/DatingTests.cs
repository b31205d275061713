/*
 * Checks that dating state survives a save. A dating owner that is serialized and rebuilt keeps
 * its access flag and carries on its pickup line and location draws. A dating profile rebuilt from
 * its save remembers who it dated and that the date revealed its hidden stats.
 */
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Villager
{
    public class DatingTests : WorldTest
    {
        private static DatingProfile Profile(Run.Villager.Villager villager, DatingProfile.DatingProfileSerialized save = null)
        {
            // The template holds a single hidden stat, Charisma. The profile copies it and is
            // linked to the villager, then Init gets the save before Deserialize applies it.
            DatingProfile template = World.Set(ScriptableObject.CreateInstance<DatingProfile>(), "hiddenStats", new[] { Folk.Stat("Charisma") });
            DatingProfile profile = ScriptableObject.CreateInstance<DatingProfile>();
            profile.Copy(template);
            profile.LinkedVillager = villager;
            profile.Init(save);
            if (save != null)
                profile.Deserialize(save);
            return profile;
        }

        [Fact]
        public void A_saved_dating_owner_deals_on_from_where_it_stopped()
        {
            Folk.Clock();
            Folk.Kingdom();
            DatingOwner owner = Folk.Dating();
            string firstLine = owner.MeetingSpace.GetPickupLineLocaKey();
            string firstLocation = owner.DatingSpace.DatingLocationPool.GetRandomLocation().IdentifierId;
            owner.ChangeIsAccessibleToPlayer(false);

            // The owner's own serialized state is cast back to its concrete type and handed to
            // Folk.Dating to build the loaded owner.
            DatingOwner loaded = Folk.Dating((DatingOwner.DatingOwnerSerialized)owner.Serialize());

            Assert.False(loaded.IsAccessibleToPlayer);
            Assert.NotSame(owner.DatingSpace, loaded.DatingSpace);
            // Three draws across the save and the load return each of the three lines once, so the
            // loaded owner does not start its draw over.
            Assert.Equal(new[] { "Hey", "Hi", "Yo" }, new[] { firstLine, loaded.MeetingSpace.GetPickupLineLocaKey(), loaded.MeetingSpace.GetPickupLineLocaKey() }.OrderBy(line => line));
            // The loaded location pool must not hand out the location already drawn before the
            // save.
            Assert.NotEqual(firstLocation, loaded.DatingSpace.DatingLocationPool.GetRandomLocation().IdentifierId);
        }

        [Fact]
        public void A_first_date_reveals_the_hidden_stats_and_a_save_remembers_it()
        {
            Run.Villager.Villager ann = Folk.Villager("Ann");
            Run.Villager.Villager bob = Folk.Villager("Bob");
            DatingProfile profile = Profile(ann);
            Assert.True(profile.IsLocked("Charisma"));

            // One date, with anyone, unlocks the hidden stat.
            profile.AddToDatingHistory(bob);
            Assert.False(profile.IsLocked("Charisma"));

            DatingProfile loaded = Profile(ann, (DatingProfile.DatingProfileSerialized)profile.Serialize());
            Assert.False(loaded.IsLocked("Charisma"));
            Assert.True(loaded.HasAlreadyDated(bob));
            // A profile built without a save has no history, so the HasAlreadyDated result above
            // comes from the save.
            Assert.False(Profile(ann).HasAlreadyDated(bob));
        }
    }
}
