/*
 * Drives the meeting space through searches, profile changes, dismissals and villager removal.
 * Each test starts with Clock, Kingdom and a full Dating() owner, puts Bob in the single's slot,
 * and reads the shown profile back from DatingSpace.Instance.
 */
using Kingdom.Run.Couple;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using UnityEngine;
using Xunit;

using Sex = Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex;

namespace Kingdom.Tests.Villager
{
    public class MeetingTests : WorldTest
    {
        /// <summary>A resident single with the dating profile Villager.Init gives it.</summary>
        private static Run.Villager.Villager Single(string id, int age, bool female)
        {
            // Every single is open to both sexes, so any filtering comes from the meeting search,
            // not from the villager.
            Run.Villager.Villager villager = Folk.Single(id, age, female, Sex.Both);
            villager.DatingProfile = ScriptableObject.CreateInstance<DatingProfile>();
            // The profile is copied from an empty template, linked to its villager and then
            // initialised, in that order.
            villager.DatingProfile.Copy(ScriptableObject.CreateInstance<DatingProfile>());
            villager.DatingProfile.LinkedVillager = villager;
            villager.DatingProfile.Init();
            return villager;
        }

        [Fact]
        public void A_single_looking_for_women_in_town_is_shown_each_woman_outside_his_family_in_turn()
        {
            Folk.Clock();
            Folk.Kingdom();
            MeetingSpace meeting = Folk.Dating().MeetingSpace;
            Run.Villager.Villager bob = Single("Bob", 40, false);
            Run.Villager.Villager ann = Single("Ann", 38, true);
            Run.Villager.Villager liz = Single("Liz", 18, true);
            // Liz is Ann and Bob's daughter; she is added to Bob's children list by hand.
            liz.BeWelcomedBy(ann, bob, false);
            bob.Legacy.Relative.Children.Add(liz);
            Single("Dan", 30, false);
            Folk.Prop(Single("Eve", 30, true), "IsExiled", true);
            Run.Villager.Villager cat = Single("Cat", 25, true);
            DatingSpace.Instance.SingleVillagerSlot.ChangeVillager(bob);

            Assert.True(meeting.TryChangeTargetAndSearch(false, false));

            // Of the five others, Liz is family, Eve is exiled and Dan is a man, which leaves Ann
            // and Cat.
            Assert.Equal(2, meeting.DatableVillagersNb);
            Assert.Same(ann, DatingSpace.Instance.DatingProfileVillagerSlot.Villager);
            Assert.Same(cat.DatingProfile, meeting.GetNextProfile());
            Assert.True(meeting.TryToChangeProfile());
            Assert.Same(cat, DatingSpace.Instance.DatingProfileVillagerSlot.Villager);
            // Both profiles shown are recorded by first name in Bob's seen history, in the order
            // they were shown.
            Assert.Equal(new[] { "Ann", "Cat" }, ((DatingProfile.DatingProfileSerialized)bob.DatingProfile.Serialize()).SeenProfilesHistory);
        }

        [Fact]
        public void Dismissing_a_profile_spends_the_singles_free_nope_first_then_the_towns_gold()
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            ResourcesOwner gold = Folk.Resources(town, "Gold");
            MeetingSpace meeting = Folk.Dating().MeetingSpace;
            // Dismissals are charged at the nope cost formula of "1" in the town's gold, which
            // starts at 0.
            World.Set(meeting.ResourceDatingNopeCost, "resource", gold.GetResourceById("Gold"));
            ResourcesOwner nopes = Folk.Stock("Nope");
            // The meeting's nope resource is the same instance Bob holds in his own stock, funded
            // with one free nope.
            World.Set(meeting, "refNopeResource", nopes.GetResourceById("Nope"));
            Run.Villager.Villager bob = Single("Bob", 40, false);
            Folk.Prop(bob, "ResourcesOwner", nopes);
            nopes.IncreaseResource("Nope", 1);
            Run.Villager.Villager[] women = new[] { Single("Ann", 38, true), Single("Cat", 25, true), Single("Eve", 30, true) };
            DatingSpace.Instance.SingleVillagerSlot.ChangeVillager(bob);
            meeting.TryChangeTargetAndSearch(false, false);

            Assert.True(meeting.TryToDismiss());
            // The first dismissal uses Bob's free nope: Nope falls to 0, nothing is recorded as
            // paid, and Cat is shown.
            Assert.Equal((women[1], 0, 0), (DatingSpace.Instance.DatingProfileVillagerSlot.Villager, nopes.GetResourceById("Nope").CurrentValue, bob.DatingProfile.NopePaidCount));
            // With no nope left and 0 gold, the dismissal is refused.
            Assert.False(meeting.TryToDismiss());
            gold.IncreaseResource("Gold", 1);
            Assert.True(meeting.TryToDismiss());

            // One gold pays for the next dismissal: gold returns to 0, the paid count becomes 1,
            // and Eve is shown.
            Assert.Equal((women[2], 0, 1), (DatingSpace.Instance.DatingProfileVillagerSlot.Villager, gold.GetResourceById("Gold").CurrentValue, bob.DatingProfile.NopePaidCount));
        }

        [Fact]
        public void Losing_the_last_shown_suitor_moves_on_to_a_new_search()
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            MeetingSpace meeting = Folk.Dating().MeetingSpace;
            // Readies the meeting space to react when a villager is removed from the town.
            meeting.InitCheckRemoveVillager();
            Run.Villager.Villager bob = Single("Bob", 40, false);
            Run.Villager.Villager ann = Single("Ann", 38, true);
            Run.Villager.Villager cat = Single("Cat", 25, true);
            DatingSpace.Instance.SingleVillagerSlot.ChangeVillager(bob);
            meeting.TryChangeTargetAndSearch(false, false);
            // Moves from Ann's profile to Cat's, so the removed villager is the one being shown.
            Assert.True(meeting.TryToChangeProfile());
            try
            {
                town.VillagerOwner.RemoveLivingVillager(cat);

                Assert.Same(ann, DatingSpace.Instance.DatingProfileVillagerSlot.Villager);
            }
            finally
            {
                // The meeting space is destroyed in finally, whether or not the assertion passes.
                ScriptableObject.DestroyImmediate(meeting);
            }
        }
    }
}
