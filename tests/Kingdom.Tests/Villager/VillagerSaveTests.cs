using Kingdom.Application.Save;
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
        /// <summary>A villager's save as the save file holds it (JSON, as SaveManager writes it).</summary>
        private static VillagerAsset.VillagerSerialized Saved(VillagerAsset villager)
        {
            SaveManager.InitJsonSettings();
            return JsonConvert.DeserializeObject<VillagerAsset.VillagerSerialized>(JsonConvert.SerializeObject(villager.Serialize()));
        }

        [Fact]
        public void A_saved_villager_loads_back_as_it_was()
        {
            Templates.Town();
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), Templates.Villager("Adult", new Vector2Int(20, 20), 1, female: true),
                Templates.Villager("Father", new Vector2Int(30, 30), female: false));
            VillagerAsset ann = owner.LivingVillagers[0];
            ann.DatingProfile.AddToDatingHistory(owner.LivingVillagers[1]);
            ann.StatsOwner.SetStat("Morale", 7);

            VillagerAsset loaded = ScriptableObject.CreateInstance<VillagerAsset>();
            loaded.Deserialize(Saved(ann));

            Assert.Equal((ann.Id, ann.Identity.FullName, true), (loaded.Id, loaded.Identity.FullName, loaded.Identity.PhysicalIdentity.Female));
            Assert.Equal(ann.Identity.SexualOrientation, loaded.Identity.SexualOrientation);
            Assert.Equal(20, loaded.Age);
            Assert.Equal("Peasant", loaded.ClassesOwner.CurrentClass.Id);
            Assert.Equal((4f, 7f), (loaded.StatsOwner.GetStatById("Charisma").FlatValue, loaded.StatsOwner.GetStatById("Morale").FlatValue));
            Assert.Equal(ann.TraitsOwner.Traits.Keys.OrderBy(id => id), loaded.TraitsOwner.Traits.Keys.OrderBy(id => id));
            Assert.Equal(ann.TopicsOwner.Topics.Values.Select(topic => (topic.Id, topic.IsLiked)).OrderBy(topic => topic.Id),
                loaded.TopicsOwner.Topics.Values.Select(topic => (topic.Id, topic.IsLiked)).OrderBy(topic => topic.Id));
            Assert.Equal((1, 0f), (loaded.Citizen.CurrentLevel, loaded.Citizen.CurrentXP));
            Assert.Equal("Bread", Assert.Single(loaded.Citizen.NeedOwner.QuantifiedNeeds).Need.ResourceNeeded.Id);
            Assert.True(loaded.DatingProfile.HasAlreadyDated(owner.LivingVillagers[1]));
            Assert.False(loaded.DatingProfile.IsLocked("Charisma"));
            Assert.False(loaded.IsDead || loaded.IsExiled);
        }
    }
}
