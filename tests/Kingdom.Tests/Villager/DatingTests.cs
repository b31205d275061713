using Kingdom.Run.Couple;
using Kingdom.Run.Couple.DatingScene;
using Kingdom.Run.Town;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Villager
{
    public class DatingTests : WorldTest
    {
        private static DatingProfile Profile(Run.Villager.Villager villager, DatingProfile.DatingProfileSerialized save = null)
        {
            DatingProfile template = World.Set(ScriptableObject.CreateInstance<DatingProfile>(), "hiddenStats", new[] { Folk.Stat("Charisma") });
            DatingProfile profile = ScriptableObject.CreateInstance<DatingProfile>();
            profile.Copy(template);
            profile.LinkedVillager = villager;
            profile.Init(save);
            if (save != null)
                profile.Deserialize(save);
            return profile;
        }

        /// <summary>A runtime dating owner built from its template as TownManager.Init does, then loaded from a save.</summary>
        private static DatingOwner Owner(DatingOwner.DatingOwnerSerialized save = null)
        {
            DatingOwner settings = TownManager.Instance.DatingOwner;
            DatingOwner template = ScriptableObject.CreateInstance<DatingOwner>();
            World.Set(template, "coupleAffectionSettings", settings.CoupleAffectionSettings);
            World.Set(template, "coupleHistorySettings", settings.CoupleHistorySettings);
            World.Set(template, "coupleParenthoodSettings", settings.CoupleParenthoodSettings);
            DatingLocationItems locations = World.Set(ScriptableObject.CreateInstance<DatingLocationItems>(), "items",
                new[] { "Park", "Lake" }.Select(id => World.Set(ScriptableObject.CreateInstance<DatingLocation>(), "id", id)).ToArray());
            DatingSpace space = World.Set(ScriptableObject.CreateInstance<DatingSpace>(), "leftDatingSlot", new DatingSlot());
            World.Set(space, "rightDatingSlot", new DatingSlot());
            World.Set(space, "datingLocationItems", locations);
            World.Set(space, "datingLocationPool", World.Set(ScriptableObject.CreateInstance<DatingLocationPool>(), "locationItems", locations));
            World.Set(space, "refDatingScenesPlayer", ScriptableObject.CreateInstance<DatingScenesPlayer>());
            World.Set(template, "datingSpace", space);
            MeetingSpace meeting = World.Set(ScriptableObject.CreateInstance<MeetingSpace>(), "availablePickupLinesLocaKey", new[] { "Hi", "Hey", "Yo" });
            World.Set(meeting, "resourceDatingNopeCost", World.Set(new ResourceDatingNopeCost(null, 0, false), "costFormula", Folk.Formula("1")));
            World.Set(template, "meetingSpace", meeting);

            DatingOwner owner = ScriptableObject.CreateInstance<DatingOwner>();
            owner.Copy(template);
            Folk.Prop(TownManager.Instance, "DatingOwner", owner);
            owner.Init(save);
            if (save != null)
                owner.Deserialize(save);
            return owner;
        }

        [Fact]
        public void A_saved_dating_owner_deals_on_from_where_it_stopped()
        {
            Folk.Clock();
            Folk.Kingdom();
            DatingOwner owner = Owner();
            string firstLine = owner.MeetingSpace.GetPickupLineLocaKey();
            string firstLocation = owner.DatingSpace.DatingLocationPool.GetRandomLocation().IdentifierId;
            owner.ChangeIsAccessibleToPlayer(false);

            DatingOwner loaded = Owner((DatingOwner.DatingOwnerSerialized)owner.Serialize());

            Assert.False(loaded.IsAccessibleToPlayer);
            Assert.NotSame(owner.DatingSpace, loaded.DatingSpace);
            Assert.Equal(new[] { "Hey", "Hi", "Yo" }, new[] { firstLine, loaded.MeetingSpace.GetPickupLineLocaKey(), loaded.MeetingSpace.GetPickupLineLocaKey() }.OrderBy(line => line));
            Assert.NotEqual(firstLocation, loaded.DatingSpace.DatingLocationPool.GetRandomLocation().IdentifierId);
        }

        [Fact]
        public void A_first_date_reveals_the_hidden_stats_and_a_save_remembers_it()
        {
            Run.Villager.Villager ann = Folk.Villager("Ann");
            Run.Villager.Villager bob = Folk.Villager("Bob");
            DatingProfile profile = Profile(ann);
            Assert.True(profile.IsLocked("Charisma"));

            profile.AddToDatingHistory(bob);
            Assert.False(profile.IsLocked("Charisma"));

            DatingProfile loaded = Profile(ann, (DatingProfile.DatingProfileSerialized)profile.Serialize());
            Assert.False(loaded.IsLocked("Charisma"));
            Assert.True(loaded.HasAlreadyDated(bob));
            Assert.False(Profile(ann).HasAlreadyDated(bob));
        }
    }
}
