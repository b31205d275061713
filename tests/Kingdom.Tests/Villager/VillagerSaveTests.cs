/*
 * Round-trips villagers and a villagers owner through Serialize, JSON text and Deserialize, so
 * each test sees only what a written save would keep. Saved runs SaveManager.InitJsonSettings,
 * then serializes the object's Serialize result with Newtonsoft.Json and parses it back as the
 * requested type. One test checks a single villager's identity, age, class, stats, traits, topics,
 * citizen level, needs and dating history; one renames a saved topic to an id not in the catalogue
 * and expects it to be dropped; one builds a married couple, a birth and a death and checks the
 * loaded owner's history, living order and family links.
 */
using Framework.Save;
using Kingdom.Application.Save;
using Kingdom.Run.Couple;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using VillagerAsset = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Villager
{
    public class VillagerSaveTests : WorldTest
    {
        /// <summary>A save as the save file holds it (JSON, as SaveManager writes it).</summary>
        private static T Saved<T>(ISerializable saved)
        {
            SaveManager.InitJsonSettings();
            // Going through a string means the loaded object cannot share references with the live
            // one.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(saved.Serialize()));
        }

        [Fact]
        public void A_saved_villager_loads_back_as_it_was()
        {
            Templates.Town();
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), Templates.Villager("Adult", new Vector2Int(20, 20), 1, female: true),
                Templates.Villager("Father", new Vector2Int(30, 30), female: false));
            VillagerAsset ann = owner.LivingVillagers[0];
            // A dating history entry and a Morale of 7 give the round trip non-default values to
            // compare.
            ann.DatingProfile.AddToDatingHistory(owner.LivingVillagers[1]);
            ann.StatsOwner.SetStat("Morale", 7);

            // loaded starts as a fresh instance, so every value asserted below must come from the
            // save.
            VillagerAsset loaded = ScriptableObject.CreateInstance<VillagerAsset>();
            loaded.Deserialize(Saved<VillagerAsset.VillagerSerialized>(ann));

            Assert.Equal((ann.Id, ann.Identity.FullName, true), (loaded.Id, loaded.Identity.FullName, loaded.Identity.PhysicalIdentity.Female));
            Assert.Equal(ann.Identity.SexualOrientation, loaded.Identity.SexualOrientation);
            // Age 20, class Peasant, Charisma 4 and level 1 are fixed expectations rather than
            // values read from ann; Morale 7 is the value set above.
            Assert.Equal(20, loaded.Age);
            Assert.Equal("Peasant", loaded.ClassesOwner.CurrentClass.Id);
            Assert.Equal((4f, 7f), (loaded.StatsOwner.GetStatById("Charisma").FlatValue, loaded.StatsOwner.GetStatById("Morale").FlatValue));
            // Traits and topics are sorted by id on both sides, so dictionary order does not
            // affect the comparison.
            Assert.Equal(ann.TraitsOwner.Traits.Keys.OrderBy(id => id), loaded.TraitsOwner.Traits.Keys.OrderBy(id => id));
            Assert.Equal(ann.TopicsOwner.Topics.Values.Select(topic => (topic.Id, topic.IsLiked)).OrderBy(topic => topic.Id),
                loaded.TopicsOwner.Topics.Values.Select(topic => (topic.Id, topic.IsLiked)).OrderBy(topic => topic.Id));
            Assert.Equal((1, 0f), (loaded.Citizen.CurrentLevel, loaded.Citizen.CurrentXP));
            // Assert.Single also fails if the loaded citizen has no quantified need or more than
            // one.
            Assert.Equal("Bread", Assert.Single(loaded.Citizen.NeedOwner.QuantifiedNeeds).Need.ResourceNeeded.Id);
            Assert.True(loaded.DatingProfile.HasAlreadyDated(owner.LivingVillagers[1]));
            Assert.False(loaded.DatingProfile.IsLocked("Charisma"));
            Assert.False(loaded.IsDead || loaded.IsExiled);
        }

        [Fact]
        public void A_saved_topic_no_longer_in_the_catalogue_is_left_out_on_load()
        {
            Templates.Town();
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), Templates.Villager("Adult", new Vector2Int(20, 20), 1, female: true));
            VillagerAsset ann = owner.LivingVillagers[0];
            VillagerAsset.VillagerSerialized save = Saved<VillagerAsset.VillagerSerialized>(ann);
            // The id is changed on the deserialized save object, not on ann, so only the load sees
            // "Forgotten".
            save.TopicsOwnerSerialized.TopicsSerialized[0].Id = "Forgotten";

            VillagerAsset loaded = ScriptableObject.CreateInstance<VillagerAsset>();
            loaded.Deserialize(save);

            // The expectation is ann's keys without the first, which assumes TopicsSerialized[0]
            // matches the first key and that the loader keeps the rest in order.
            Assert.Equal(ann.TopicsOwner.Topics.Keys.Skip(1), loaded.TopicsOwner.Topics.Keys);
        }

        [Fact]
        public void A_saved_town_loads_its_living_and_dead_villagers_with_their_families()
        {
            Templates.Town();
            // The 9 here matches the 9 days raised below, after the pregnancy starts.
            Templates.Pregnancy(9);
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), Templates.Villager("Mother", new Vector2Int(30, 30), female: true),
                Templates.Villager("Father", new Vector2Int(30, 30), female: false), Templates.Villager("Elder", new Vector2Int(70, 70), female: false));
            VillagerAsset ann = owner.LivingVillagers[0], bob = owner.LivingVillagers[1];
            MarriedCouple.TryMarry(ann, bob, 0.5f);
            Folk.House(false).ChangeFamily(ann.Family);
            ann.Family.TryExpectBaby();
            Folk.Raise(TimeManager.Instance, "OnAmountOfDaysPassed", 9);
            // After the death, owner.LivingVillagers[2] is read again and so names a different
            // villager, the one the loaded list is expected to hold third.
            owner.LivingVillagers[2].Die();

            VillagersOwner loaded = Templates.Load(owner, Saved<VillagersOwner.VillagerOwnerSerialized>(owner));

            // History is compared by id and death flag, pairwise in order, so the dead villager
            // must keep its place and its IsDead state.
            Assert.Equal(owner.VillagersHistory.Select(villager => (villager.Id, villager.IsDead)), loaded.VillagersHistory.Select(villager => (villager.Id, villager.IsDead)));
            Assert.Equal(new[] { ann.Id, bob.Id, owner.LivingVillagers[2].Id }, loaded.LivingVillagers.Select(villager => villager.Id));
            // History entry 2 must come back neither aging nor gaining XP over time.
            Assert.False(loaded.VillagersHistory[2].Identity.PhysicalIdentity.PhysicalAging.IsAging || loaded.VillagersHistory[2].Citizen.IsGainingXPOverTime);
            VillagerAsset mother = loaded.LivingVillagers[0], father = loaded.LivingVillagers[1], baby = loaded.LivingVillagers[2];
            // The couple, children and parent links are compared with the loaded instances, so
            // each reference must point inside the loaded owner rather than at the originals.
            Assert.Equal((mother, father), (mother.Family.MarriedCouple.Owner, mother.Family.MarriedCouple.Partner));
            Assert.Equal(new[] { baby }, mother.Family.Children);
            Assert.Same(mother.Family, baby.Family);
            Assert.Equal((mother, father), (baby.Legacy.Relative.ParentOwner, baby.Legacy.Relative.ParentPartner));
            Assert.Equal(new[] { baby }, mother.Legacy.Relative.Children);
        }
    }
}
