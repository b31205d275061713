/*
 * Checks how a villager's TraitsOwner adds, refuses, replaces, saves and levels traits. Each test
 * first makes a clock and a town through the Folk and Fixture helpers, then registers its traits
 * or settings on them. It then acts on a villager's traits and asserts on the held trait ids or on
 * a trait's state. Days pass only when a test raises the clock's day event by hand, so every day
 * count is exact.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using Kingdom.Tests.Building;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Villager
{
    public class TraitTests : WorldTest
    {
        [Fact]
        public void A_saved_timed_trait_keeps_its_remaining_days()
        {
            TimeManager clock = Folk.Clock();
            Trait sad = Folk.Trait("Sad", days: 10);
            Folk.TraitItems(Folk.Town(), sad);
            TraitsOwner traits = Folk.Villager("Ann").TraitsOwner;
            traits.AddTraits(new[] { sad });
            // Four of the ten days pass before the save, so the loaded copy is expected to hold 10
            // - 4 = 6 days, and six more days must end the trait.
            Folk.Raise(clock, "OnAmountOfDaysPassed", 4);
            traits.DisableTraits();

            // A second villager of the same name stands in for the loaded game and gets the first
            // one's trait state only through Serialize and Deserialize.
            TraitsOwner loaded = Folk.Villager("Ann").TraitsOwner;
            loaded.Deserialize(traits.Serialize());

            Assert.Equal(6, loaded.GetTrait("Sad").RemainingDays);
            Folk.Raise(clock, "OnAmountOfDaysPassed", 6);
            Assert.False(loaded.HasTrait("Sad"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void A_trait_incompatible_with_a_held_one_is_refused(bool listedOnTheNewTrait)
        {
            Folk.Clock();
            Folk.Town();
            TraitsOwner traits = Folk.Villager("Ann").TraitsOwner;
            Trait brave = Folk.Trait("Brave");
            // The incompatibility is listed on one side only: on Coward when the flag is true, on
            // Brave when it is false. The refusal must hold whichever trait lists it.
            Trait coward = listedOnTheNewTrait ? Folk.Trait("Coward", incompatibilities: brave) : Folk.Trait("Coward");
            if (!listedOnTheNewTrait)
                World.Set(brave, "traitIncompatibilities", new[] { coward });

            traits.AddTraits(new[] { brave });
            traits.AddTraits(new[] { coward, Folk.Trait("Tall") });

            // Coward is refused while Tall, added in the same call, still goes in. Sorting the ids
            // makes the check independent of the dictionary's order.
            Assert.Equal(new[] { "Brave", "Tall" }, traits.Traits.Keys.OrderBy(id => id));
        }

        [Fact]
        public void A_new_villager_picks_its_start_traits_among_compatible_ones()
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            Trait brave = Folk.Trait("Brave", category: Trait.EnumCategory.Identity);
            // Coward is made incompatible with Brave, so drawing two of these identity traits must
            // never yield both.
            Trait[] personalities = { brave, Folk.Trait("Coward", 0, Trait.EnumCategory.Identity, brave), Folk.Trait("Kind", category: Trait.EnumCategory.Identity) };
            Folk.TraitItems(town, personalities.Append(town.TraitItems.HomelessTrait).ToArray());
            TraitsSettings settings = World.Set(ScriptableObject.CreateInstance<TraitsSettings>(), "aspirationTraitsSettings",
                World.Set(ScriptableObject.CreateInstance<AspirationTraitsSettings>(), "refLinkedTraitsWithStat", new Tuple<Trait, Run.Stat.Stat[]>[0]));
            World.Set(new GameObject("Settings").AddComponent<SettingsLinker>(), "traitsSettings", settings);
            settings.Init();
            TraitsOwner template = ScriptableObject.CreateInstance<TraitsOwner>();
            World.Set(template, "randomTraitAtStart", new[] { World.Set(new TraitsRandomPicker(), "amountRange", new Vector2Int(2, 2)) });
            // Five fixed seeds make the random draws repeatable while still trying several
            // different picks.
            for (int seed = 0; seed < 5; seed++)
            {
                TraitsOwner traits = Folk.Resident("Ann" + seed).TraitsOwner;
                traits.Copy(template);
                UnityEngine.Random.InitState(seed);

                traits.PickStartTraits();

                Assert.Equal(2, traits.Traits.Count);
                Assert.False(traits.HasTrait("Brave") && traits.HasTrait("Coward"));
            }
        }

        [Fact]
        public void A_mentored_teen_gets_the_mentor_boost_on_its_aspiration_roll()
        {
            Folk.Clock();
            Fixture.Town();
            Run.Stat.FloatStat farming = Fixture.Stat<Run.Stat.FloatStat>("Farming", new Vector2(0, 10));
            // With a base aspiration chance of 0 and a boost formula of 1, a level-up on this roll
            // can come only from the mentor boost.
            TraitsSettings settings = Fixture.Formula(World.Set(ScriptableObject.CreateInstance<TraitsSettings>(), "aspirationEvolChance", 0f), "aspirationEvolBoost", "1");
            World.Set(new GameObject("Settings").AddComponent<SettingsLinker>(), "traitsSettings", settings);
            Run.Building.Building school = Fixture.Building<Run.Building.Building>("School");
            World.Set(school, "buildingProfile", World.Set(new Run.Building.BuildingProfile(), "buildingPrimarySkill", farming));
            Run.Building.Mentoring.StudentSlot slot = new Run.Building.Mentoring.StudentSlot(school);
            // Backing fields are set directly to seat Ann as mentor in a student slot of a school
            // whose primary skill is farming.
            slot.SetMentorSlot(World.Set(new Run.Building.BuildingProduction.WorkerSlot(school), "<Villager>k__BackingField", Folk.Villager("Ann")));
            var bob = Folk.Villager("Bob");
            Folk.Age(bob, 14);
            // Bob, aged 14, and the student slot are set to point at each other, so the slot is
            // reachable from him.
            World.Set(slot, "<Villager>k__BackingField", World.Set(bob, "<BuildingSlot>k__BackingField", slot));
            Trait farmer = World.Set(World.Set(World.Set(Folk.Trait("Farmer", category: Trait.EnumCategory.Identity), "subCategoryIdentity", Trait.EnumSubCategoryIdentity.AspirationWork),
                "subCategoryIdentityAspirationWork", Trait.EnumSubCategoryIdentityAspirationWork.Aspiration), "refTraitEffects", new Run.Villager.Trait.TraitEffect.TraitEffect[] { World.Set(new Run.Villager.Trait.TraitEffect.MentoringHinderSkillLearningEffect(), "skills", new[] { farming }) });
            bob.TraitsOwner.AddTraits(new[] { farmer });

            bob.CheckAspirationLevelUp();

            // One roll with the boost is expected to leave the Farmer aspiration at level 2.
            Assert.Equal(2, bob.TraitsOwner.GetTrait("Farmer").Level);
        }

        [Fact]
        public void A_personality_trait_over_the_limit_takes_the_place_of_one_held()
        {
            Folk.Clock();
            Folk.Town();
            // With a limit of two personality traits, adding three in one call must end with two
            // held. Shy, the last one given, must be among them.
            TraitsSettings settings = World.Set(ScriptableObject.CreateInstance<TraitsSettings>(), "personalityCountLimit", 2);
            World.Set(new GameObject("Settings").AddComponent<SettingsLinker>(), "traitsSettings", settings);
            TraitsOwner traits = Folk.Villager("Ann").TraitsOwner;

            traits.AddTraits(new[] { "Brave", "Kind", "Shy" }.Select(id => Folk.Trait(id, category: Trait.EnumCategory.Identity)).ToArray());

            Assert.Equal(2, traits.Traits.Count);
            Assert.True(traits.HasTrait("Shy"));
        }
    }
}
