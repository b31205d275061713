/*
 * Covers a family's life through its house and its couple: moving between houses, the death of a
 * spouse, save and load, baby chances, and a merge preview. Each test starts the clock and the
 * kingdom, makes residents with Folk, marries them with TryMarry and houses the family with
 * ChangeFamily. Time moves by raising the clock's day events.
 */
using Kingdom.Run.Couple;
using Kingdom.Run.House.MovingIn;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using UnityEngine;
using Xunit;
using House = Kingdom.Run.House.House;

namespace Kingdom.Tests.Villager
{
    public class FamilyTests : WorldTest
    {
        [Fact]
        public void A_family_moving_house_fills_the_new_slots_and_frees_the_old_ones()
        {
            Folk.Clock();
            Folk.Kingdom();
            Run.Villager.Villager ann = Folk.Resident("Ann");
            Run.Villager.Villager bob = Folk.Resident("Bob", female: false);
            Run.Villager.Villager kid = Folk.Resident("Kid", age: 8);
            MarriedCouple.TryMarry(ann, bob, 0.5f);
            // The child joins Ann's family while it has no house, so it carries the Homeless trait
            // until the family is housed.
            ann.Family.AddNewChildren(new[] { kid });
            Assert.True(kid.TraitsOwner.HasTrait("Homeless"));
            House first = Folk.House(false);
            House second = Folk.House(true, false);

            first.ChangeFamily(ann.Family);
            // Moving to the second house empties the first. The kid takes the second child slot
            // and leaves the first one null.
            second.ChangeFamily(ann.Family);

            Assert.True(first.IsEmpty);
            Assert.Empty(first.GetVillagers());
            Assert.Same(second, ann.Family.Liveable);
            Assert.Equal(new[] { null, kid }, second.ChildSlots.Select(slot => slot.Villager));
            Assert.Equal(new[] { ann, bob, kid }, second.GetVillagers());
            // Housing the family removes Homeless from all three members, not only from the child.
            Assert.DoesNotContain(new[] { ann, bob, kid }, villager => villager.TraitsOwner.HasTrait("Homeless"));
        }

        [Fact]
        public void When_the_head_of_a_housed_couple_dies_the_widow_keeps_the_house()
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            Run.Villager.Villager ann = Folk.Resident("Ann");
            Run.Villager.Villager bob = Folk.Resident("Bob", female: false);
            MarriedCouple couple = MarriedCouple.TryMarry(ann, bob, 0.5f);
            House house = Folk.House(false);
            house.ChangeFamily(ann.Family);

            // Ann was passed first to TryMarry, so she heads the couple. After her death Bob
            // becomes Owner, Partner is null, and the house stays with his family.
            ann.Die();

            Assert.True(ann.IsDead && ann.IsExiled);
            Assert.Null(ann.Family);
            Assert.Equal(new[] { bob }, town.VillagerOwner.LivingVillagers);
            Assert.Equal((bob, null), (couple.Owner, couple.Partner));
            Assert.Same(house, bob.Family.Liveable);
            Assert.Equal(new[] { bob }, house.GetVillagers());
            Assert.True(bob.TraitsOwner.HasTrait("Widowed"));
            Assert.Equal(new[] { ann }, bob.Legacy.ExPartners);
        }

        [Fact]
        public void A_saved_family_comes_back_with_its_couple_and_children()
        {
            TimeManager clock = Folk.Clock();
            TownManager town = Folk.Kingdom();
            Run.Villager.Villager ann = Folk.Resident("Ann");
            MarriedCouple couple = MarriedCouple.TryMarry(ann, Folk.Resident("Bob", female: false), 0.5f);
            ann.Family.AddNewChildren(new[] { Folk.Resident("Kid", age: 8) });
            // The no-babies flag and 10 days on the baby timer are set before the save, so the
            // load can be checked against both.
            couple.ChangeForceNoBabies();
            Folk.Raise(clock, "OnAmountOfDaysPassed", 10);
            Run.Family.Family.FamilySerialized save = (Run.Family.Family.FamilySerialized)ann.Family.Serialize();
            // Emptying the villager lists lets residents with the same ids be made again. The
            // assertions expect the loaded family to point at these new objects, not the old ones.
            town.VillagerOwner.LivingVillagers.Clear();
            town.VillagerOwner.VillagersHistory.Clear();

            Run.Villager.Villager loadedAnn = Folk.Resident("Ann");
            Run.Villager.Villager loadedBob = Folk.Resident("Bob", female: false);
            Run.Villager.Villager loadedKid = Folk.Resident("Kid", age: 8);
            loadedAnn.DeserializeFamily(save);

            MarriedCouple loaded = loadedAnn.Family.MarriedCouple;
            Assert.Equal((loadedAnn, loadedBob), (loaded.Owner, loaded.Partner));
            Assert.Same(loadedAnn.Family, loadedBob.Family);
            Assert.Equal(new[] { loadedKid }, loadedAnn.Family.Children);
            Assert.Same(loadedAnn.Family, loadedKid.Family);
            // Affection, the 10 days counted on the timer and the no-babies flag all come back
            // from the save.
            Assert.Equal((0.5f, 10, true), (loaded.CoupleAffection.GetAffection(), loaded.TryToExpectABabyCurrentTime, loaded.IsForcingNoBabies));
            // The loaded history holds its start line only.
            Assert.Equal("CoupleEvent_Start", loaded.CoupleHistory.HistoryLocaKeys.Single().locaKey);
        }

        [Fact]
        public void A_housed_couple_expects_a_baby_when_its_chance_comes_up()
        {
            TimeManager clock = Folk.Clock();
            TownManager town = Folk.Kingdom();
            // The chance is affection times 2: 0.5 * 2 = 1 for this couple.
            World.Set(town.DatingOwner.CoupleParenthoodSettings, "babyProbabilityFormula", Folk.Formula("CoupleAffection * 2"));
            Run.Villager.Villager bob = Folk.Resident("Bob", female: false);
            Run.Villager.Villager ann = Folk.Resident("Ann");
            MarriedCouple.TryMarry(bob, ann, 0.5f);
            Folk.House(false).ChangeFamily(bob.Family);

            // 29 days pass without a baby, and the 30th day brings the chance roll.
            Folk.Raise(clock, "OnAmountOfDaysPassed", 29);
            Assert.False(bob.Family.MarriedCouple.Partner.TraitsOwner.IsExpectingABaby());
            Folk.Raise(clock, "OnAmountOfDaysPassed", 1);

            // Ann, the partner, carries the expecting trait, which stores Bob's id. Bob also gets
            // ExpectingBaby, and the couple may not expect another baby.
            Assert.Equal(bob.Id, ((ExpectBabyTrait)ann.TraitsOwner.GetExpectingBabyTrait()).PartnerId);
            Assert.True(bob.TraitsOwner.HasTrait("ExpectingBaby"));
            Assert.False(bob.Family.MarriedCouple.CanExpectBaby());
        }

        /// <summary>
        /// The chance is affection 0.8 times an age multiplier. The expected values give a
        /// multiplier of 1 at ages 30 and 30, 0.75 at 45 and 30, and 0.25 at 50 and 45. A sterile
        /// trait brings the chance to 0.
        /// </summary>
        [Theory]
        [InlineData(30, 30, false, 0.8f)]
        [InlineData(45, 30, false, 0.6f)]
        [InlineData(50, 45, false, 0.2f)]
        [InlineData(30, 30, true, 0f)]
        public void The_baby_chance_falls_with_age_and_is_nil_with_a_sterile_parent(int ownerAge, int partnerAge, bool sterile, float chance)
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            World.Set(town.DatingOwner.CoupleParenthoodSettings, "babyProbabilityFormula", Folk.Formula("CoupleAffection * BabyAgeMultiplier"));
            Run.Villager.Villager bob = Folk.Resident("Bob", ownerAge, female: false);
            Run.Villager.Villager ann = Folk.Resident("Ann", partnerAge);
            MarriedCouple couple = MarriedCouple.TryMarry(bob, ann, 0.8f);
            if (sterile)
                ann.TraitsOwner.AddTraits(town.DatingOwner.CoupleParenthoodSettings.CantHaveBabiesTraits);

            Assert.Equal(chance, couple.GetExpectBabyChances(), 3);
        }

        [Fact]
        public void A_merge_preview_switched_to_another_family_shows_that_familys_children()
        {
            Folk.Clock();
            Folk.Kingdom();
            Run.Villager.Villager ann = Folk.Resident("Ann");
            Folk.House(false).ChangeFamily(ann.Family);
            Run.Villager.Villager[] kids = new[] { "Bob", "Cid" }.Select(id =>
            {
                Run.Villager.Villager kid = Folk.Resident(id + "Kid", age: 8);
                Folk.Resident(id, female: false).Family.AddNewChildren(new[] { kid });
                return kid;
            }).ToArray();
            MergerHouse merger = ScriptableObject.CreateInstance<MergerHouse>();
            // The merger house copies Ann's house and then takes her family as its resident one.
            merger.Copy(ann.Family.Liveable as House);
            merger.Init();
            merger.ChangeFamily(ann.Family);

            // Switching the merge target from Bob's family to Cid's replaces the shown child: only
            // Cid's kid fills the slots, and there are no orphans.
            merger.ChangeFamilyToMerge(kids[0].Family);
            merger.ChangeFamilyToMerge(kids[1].Family);

            Assert.Equal(new[] { kids[1] }, merger.ChildSlots.Select(slot => slot.Villager));
            Assert.Empty(merger.Orphans);
        }
    }
}
