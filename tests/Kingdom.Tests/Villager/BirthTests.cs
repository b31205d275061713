/*
 * Builds towns and villagers through the Templates helpers. The first template passed to Owner is
 * used for births, and the others become the town's starting villagers. The tests check everything
 * a starting villager is given, and what a married, housed couple's baby gets once nine days pass.
 * They also check how congenital traits pass from parents, and how a child turning adult leaves
 * its parents' house and family. Births are driven by raising the clock's OnAmountOfDaysPassed
 * with the same nine days set by Templates.Pregnancy.
 */
using Kingdom.Run.Couple;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Trait;
using UnityEngine;
using Xunit;
using House = Kingdom.Run.House.House;
using VillagerAsset = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Villager
{
    public class BirthTests : WorldTest
    {
        [Fact]
        public void The_town_starts_with_full_villagers_built_from_their_templates()
        {
            TownManager town = Templates.Town();
            // Only the adult template becomes a living villager. The age range (20, 20) pins Ann
            // at 20.
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), Templates.Villager("Adult", new Vector2Int(20, 20), 1, female: true));

            VillagerAsset ann = Assert.Single(owner.LivingVillagers);
            Assert.Equal(new[] { ann }, owner.VillagersHistory);
            Assert.True(ann.IsInitialized);
            Assert.Equal("Ann", ann.Identity.FirstName);
            // The id starts with the first name followed directly by the last name.
            Assert.StartsWith("Ann" + ann.Identity.LastName, ann.Id);
            Assert.Equal((20, AgeStepId.Adult), (ann.Age, ann.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId));
            Assert.Equal("Peasant", ann.ClassesOwner.CurrentClass.Id);
            // These two reach past the villager: the town's gold peasant production and health
            // service are expected to read 60 and 2 once Ann exists.
            Assert.Equal(60, town.ResourcesOwner.GetResourceById("Gold").ResourceProduction.GetPeasantProduction());
            Assert.Equal(2, town.ServicesOwner.GetServiceById("Health").CurrentValue);
            Assert.Equal(4, ann.StatsOwner.GetStatById("Charisma").FlatValue);
            Assert.Equal(2, ann.TraitsOwner.Traits.Count);
            Assert.True(ann.TraitsOwner.HasTrait("Homeless"));
            // Ann has one liked and one disliked topic. They are sorted so the check does not
            // depend on dictionary order.
            Assert.Equal(new[] { false, true }, ann.TopicsOwner.Topics.Values.Select(topic => topic.IsLiked).OrderBy(liked => liked));
            Assert.Equal(1, ann.Citizen.CurrentLevel);
            Assert.Equal("Bread", Assert.Single(ann.Citizen.NeedOwner.QuantifiedNeeds).Need.ResourceNeeded.Id);
            Assert.True(ann.DatingProfile.IsLocked("Charisma"));
            Assert.Same(town.PortraitParent, ann.Identity.Portrait.transform.parent);
            Assert.Equal(ann.Id + " Portrait Renderer", ann.Identity.Portrait.name);
            // Even a single villager has a family whose married couple she owns.
            Assert.Same(ann, ann.Family.MarriedCouple.Owner);
        }

        [Fact]
        public void A_couple_expecting_a_baby_gets_a_full_child_of_their_name_in_their_house()
        {
            TownManager town = Templates.Town();
            Templates.Pregnancy(9);
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)),
                Templates.Villager("Mother", new Vector2Int(30, 30), female: true), Templates.Villager("Father", new Vector2Int(30, 30), female: false));
            VillagerAsset ann = owner.LivingVillagers[0], bob = owner.LivingVillagers[1];
            // Mother and Father are LivingVillagers[0] and [1], since the Baby template only makes
            // newborns.
            MarriedCouple.TryMarry(ann, bob, 0.5f);
            House house = Folk.House(false);
            // The house is given to the family before the pregnancy, so the newborn can take a
            // child slot.
            house.ChangeFamily(ann.Family);
            ann.Family.TryExpectBaby();
            Assert.True(ann.TraitsOwner.IsExpectingABaby());

            // Passing the nine days of the pregnancy brings the birth.
            Folk.Raise(TimeManager.Instance, "OnAmountOfDaysPassed", 9);

            VillagerAsset baby = owner.LivingVillagers.Last();
            Assert.Equal(3, owner.LivingVillagers.Count);
            Assert.True(baby.IsInitialized);
            Assert.Equal((0, AgeStepId.Baby), (baby.Age, baby.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId));
            Assert.NotEqual(ann.Identity.LastName, bob.Identity.LastName);
            // The two parents have different last names, and the baby takes the one of the
            // couple's owner.
            Assert.Equal(ann.Family.MarriedCouple.Owner.Identity.LastName, baby.Identity.LastName);
            Assert.Equal((ann, bob), (baby.Legacy.Relative.ParentOwner, baby.Legacy.Relative.ParentPartner));
            Assert.Equal(new[] { baby }, ann.Legacy.Relative.Children);
            Assert.Equal(new[] { baby }, bob.Legacy.Relative.Children);
            Assert.Same(ann.Family, baby.Family);
            // The newborn lands in the family's first child slot, so it is not homeless.
            Assert.Same(baby, house.ChildSlots[0].Villager);
            Assert.False(baby.TraitsOwner.HasTrait("Homeless"));
            Assert.Equal("Peasant", baby.ClassesOwner.CurrentClass.Id);
            Assert.False(ann.TraitsOwner.IsExpectingABaby());
            // Having the baby gives both parents YoungParent and ends Ann's expecting state.
            Assert.True(ann.TraitsOwner.HasTrait("YoungParent") && bob.TraitsOwner.HasTrait("YoungParent"));
        }

        [Fact]
        public void A_newborn_inherits_the_congenital_traits_of_its_own_parents()
        {
            TownManager town = Templates.Town();
            Templates.Pregnancy(9);
            // Three congenital identity traits are made and added to the town's trait items.
            Trait[] congenital = new[] { "Strong", "Weak", "Pale" }.Select(id => World.Set(Folk.Trait(id, category: Trait.EnumCategory.Identity), "subCategoryIdentity", Trait.EnumSubCategoryIdentity.Congenital)).ToArray();
            World.Set(town.TraitItems, "items", town.TraitItems.Items.Concat(congenital).ToArray());
            // baseCoef in the traits settings is set to zero and the settings are initialized
            // again, before any villager is made.
            World.Set(SettingsLinker.Instance.TraitsSettings, "baseCoef", 0f).Init();
            VillagerAsset newBorn = Templates.Villager("Baby", new Vector2Int(0, 0));
            TraitsOwner babyTraits = World.Set(World.Get<TraitsOwner>(newBorn, "traitsOwner"), "villagerOrigin", TraitsOwner.EnumVillagerOrigin.Birth);
            // A newborn from this template is marked as born and picks exactly one congenital
            // trait at start.
            World.Set(babyTraits, "randomTraitAtStart", new[] { World.Set(World.Set(new TraitsRandomPicker(), "category", TraitsRandomPicker.EnumSubCategory.Congenital), "amountRange", new Vector2Int(1, 1)) });
            VillagerAsset mother = Templates.Villager("Mother", new Vector2Int(30, 30), female: true), father = Templates.Villager("Father", new Vector2Int(30, 30), female: false);
            // Mother and Father are listed twice, giving two couples: [0] with [1], and [2] with
            // [3].
            VillagersOwner owner = Templates.Owner(newBorn, mother, father, mother, father);

            // Marries the pair, houses their family, starts the pregnancy and passes nine days,
            // then returns the newest villager.
            VillagerAsset Birth(VillagerAsset ann, VillagerAsset bob)
            {
                MarriedCouple.TryMarry(ann, bob, 0.5f);
                Folk.House(false).ChangeFamily(ann.Family);
                ann.Family.TryExpectBaby();
                Folk.Raise(TimeManager.Instance, "OnAmountOfDaysPassed", 9);
                return owner.LivingVillagers.Last();
            }
            VillagerAsset first = Birth(owner.LivingVillagers[0], owner.LivingVillagers[1]);
            // Only the second couple is given Strong, both parents, after the first birth has
            // already happened.
            owner.LivingVillagers[2].TraitsOwner.AddTraits(new[] { congenital[0] });
            owner.LivingVillagers[3].TraitsOwner.AddTraits(new[] { congenital[0] });
            VillagerAsset second = Birth(owner.LivingVillagers[2], owner.LivingVillagers[3]);

            Assert.False(first.TraitsOwner.HasTrait("Strong"));
            // The child of two Strong parents has Strong and the other child does not, though both
            // picked one trait from the same three.
            Assert.True(second.TraitsOwner.HasTrait("Strong"));
        }

        [Fact]
        public void A_child_coming_of_age_leaves_its_parents_house_for_a_family_of_its_own()
        {
            Templates.Town();
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), Templates.Villager("Mother", new Vector2Int(30, 30), female: true),
                Templates.Villager("Father", new Vector2Int(30, 30), female: false), Templates.Villager("Teen", new Vector2Int(15, 15)));
            // Index 2 is the Teen, because the Baby template makes no starting villager.
            VillagerAsset ann = owner.LivingVillagers[0], kid = owner.LivingVillagers[2];
            MarriedCouple.TryMarry(ann, owner.LivingVillagers[1], 0.5f);
            House house = Folk.House(false);
            house.ChangeFamily(ann.Family);
            // AddNewChildren puts the teen into the house's first child slot.
            ann.Family.AddNewChildren(new[] { kid });
            Assert.Same(kid, house.ChildSlots[0].Villager);
            PhysicalAging aging = kid.Identity.PhysicalIdentity.PhysicalAging;

            // The clock is moved to the teen's sixteenth birthday and the day-changed event is
            // raised by hand.
            Folk.Raise(Folk.SetDate(TimeManager.Instance, TimeManager.Instance.CurrentDate.AddDays(aging.GetTimeBeforeAge(AgeStepId.Adult))), "OnDayChanged");

            Assert.Equal((16, AgeStepId.Adult), (kid.Age, aging.CurrentStepId));
            Assert.Empty(ann.Family.Children);
            Assert.Null(house.ChildSlots[0].Villager);
            Assert.Same(kid, kid.Family.MarriedCouple.Owner);
            // Having left the family and the child slot, the new adult owns a couple of its own
            // and is homeless, with the trait to match.
            Assert.True(kid.IsHomeless && kid.TraitsOwner.HasTrait("Homeless"));
        }
    }
}
