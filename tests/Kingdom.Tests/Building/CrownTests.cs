/*
 * Tests the castle of a small test kingdom, where crowning a noble seats her in the owner slot and
 * her child in a child slot, and makes the child heir to the crown title. They also cover noble
 * taxes paid on a 30-day timer, a save and load that restores slots, tax level and timer, and how
 * the crown passes through a popup animation, a regency, an overthrow and a second reign. Each
 * test calls Castle() first, which builds the town, resources, castle asset, tax data, mentoring
 * owner and UI objects. Noble() then creates the villagers, linking a child to its mother so the
 * castle can seat the child with her.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.Building;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Building.Castle.CastlePopup;
using Kingdom.Run.Building.Castle.Satisfaction;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Objective;
using Kingdom.Run.Objective.ObjectiveCondition;
using Kingdom.Run.Resource;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.TrackedData;
using Kingdom.Run.TrackedData.DataTracker;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Villager.HeritableTitle;
using Kingdom.Run.Villager.Identity;
using Kingdom.Tests.Town;
using Kingdom.Tests.Villager;
using UnityEngine;
using Xunit;
using Resident = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Building
{
    /// <summary>
    /// The castle: the sovereign crowned with the crown title and its heir, the taxes raised each
    /// cycle while a sovereign reigns, the crown passed to the heir when the sovereign's family leaves.
    /// </summary>
    public class CrownTests : WorldTest
    {
        /// <summary>
        /// The noble class shared by every test, with id "Noble" and a class production of 1 Gold;
        /// the castle's main class and its only tax category both point at this instance.
        /// </summary>
        static readonly Class Nobility = World.Set(World.Set(ScriptableObject.CreateInstance<Class>(), "id", "Noble"), "classProduction",
            World.Set(new Class.ClassProductions(), "resourceAmount", new ResourceAmount(World.Set(ScriptableObject.CreateInstance<Resource>(), "id", "Gold"), 1)));

        /// <summary>
        /// The villager tests' kingdom with a built castle of two child slots; nobles pay NbPopByClass * 5 gold
        /// every 30 days at the start tax level 1, nothing at level 0; an empty sovereign or regent slot costs 10 gold.
        /// </summary>
        static Castle Castle()
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            // Adds a SoundManager with its ambiance player, the same pair that Fixture.Town adds
            // to its managers.
            World.Set(new GameObject("Sound").AddComponent<SoundManager>(), "ambiancePlayer", new GameObject("Ambiance").AddComponent<AmbiancePlayer>());
            // Gold is the resource taxes and slot penalties are paid in; Tickets only feed the
            // builder's discount.
            ResourcesOwner resources = Folk.Resources(town, "Gold", "Tickets");
            Resource gold = resources.GetResourceById("Gold");
            // The three castle slots, in order owner, consort and regent; only the owner and
            // regent templates get the 10 gold penalty.
            Castle castle = Fixture.Building<Castle>("Castle", null,
                World.Set(new CastleOwnerSlot(null), "penaltyResourceAmount", new ResourceAmount(gold, 10)),
                new CastleConsortSlot(null),
                World.Set(new CastleRegentSlot(null), "penaltyResourceAmount", new ResourceAmount(gold, 10)));
            World.Set(castle, "buildingProfile", World.Set(World.Set(new BuildingProfile(), "buildingMainClass", Nobility), "buildingPrimarySkill", Folk.Stat("Charisma")));
            // Two child slots; in the tests the mother's only child lands in ChildSlots[0].
            World.Set(castle, "childSlots", new[] { new CastleChildSlot(null), new CastleChildSlot(null) });
            World.Set(castle, "refPotentialSovereignSlot", new CastlePotentialSovereignSlot());
            World.Set(castle, "refHeirSlot", new HeirSlot(null));
            // Builds one tax level whose gold earnings come from the given formula text.
            CastleTaxLevel Level(string amount) => World.Set(new CastleTaxLevel(), "resourceEarned", new[] { new ResourceFormulaAmount(gold, World.Set(new Kingdom.Application.Formula.Formula(), "formula", amount)) });
            CastleTaxCategory nobles = World.Set(new CastleTaxCategory(), "villagerClass", Nobility);
            // Level index 0 earns nothing and index 1 earns NbPopByClass * 5; the tests show 5
            // gold with the queen alone and 10 with queen and prince, so each noble adds 5. There
            // is no index 2.
            World.Set(nobles, "taxLevels", new[] { Level("0"), Level("NbPopByClass * 5") });
            // Taxes start at level 1, so a crowned sovereign earns without any console command.
            World.Set(nobles, "taxStartLevel", 1);
            World.Set(nobles, "taxesProductionType", ResourceProduction.ResourceProductionType.NobleTaxes);
            // The taxer holds this single category, which the tests reach as TaxCategories[0].
            World.Set(castle, "castleTaxer", World.Set(new CastleTaxer(null), "taxCategories", new[] { nobles }));
            World.Set(castle, "castleSatisfaction", World.Set(new CastleSatisfaction(), "classesSatisfaction", new Dictionary<Class, ClassSatisfaction>()));
            // The castle's heritable title has type "Crown"; the tests read its owner and heir
            // through castle.LinkedHeritableTitle.
            World.Set(castle, "refCastleHeritableTitle", World.Set(World.Set(ScriptableObject.CreateInstance<HeritableTitle>(), "type", "Crown"), "heritableTitleEffects", new HeritableTitleEffects()));
            // Mentoring effects with a BaseTime production formula and no effects; the heir slot
            // links to a mentor slot (the regent's or the sovereign's), so the castle needs these
            // effects to exist.
            World.Set(castle.BuildingEffects, "buildingMentoringEffects", World.Set(Fixture.Formula(new BuildingMentoringEffects(), "timeToProduceFormula", "BaseTime"), "mentoringEffects", new BuildingMentoringEffect[0]));
            MentoringOwner mentoring = ScriptableObject.CreateInstance<MentoringOwner>();
            // The run's MentoringOwner is copied from a template carrying settings, mentor and
            // student effects, then inited, the same way the other owners are built.
            mentoring.Copy(World.Set(World.Set(World.Set(ScriptableObject.CreateInstance<MentoringOwner>(), "settings", new MentoringSettings()), "mentorEffects", new MentoringEffects()), "studentEffects", new MentoringEffects()));
            mentoring.Init();
            World.Set(town, "<MentoringOwner>k__BackingField", mentoring);
            // The builder goes first on the timeline, with a 0.1 ticket discount.
            Kingdom.Run.Building.Builder builder = Fixture.Builder(resources.GetResourceById("Tickets"), 0.1f);
            // A start level of 2 builds both the builder and the castle when the building owner
            // inits, so the castle is already built when the test begins.
            Fixture.Buildings(town, new Kingdom.Run.Building.Building[] { builder, castle }, Fixture.Timeline(2, builder, castle));
            GameObject popups = new GameObject("CastlePopup");
            // The popup object stays inactive, so adding the popup and filter bar components only
            // registers them with the linkers.
            popups.SetActive(false);
            World.Set(TownWorld.Linker(), "castlePopup", popups.AddComponent<CastlePopup>());
            var filterBar = World.Set(popups.AddComponent<Kingdom.Run.Villager.FilterBar.VillagerFilterBar>(), "villagersAmount", popups.AddComponent<TMPro.TextMeshProUGUI>());
            World.Set(UILinker.Instance, "villagerFilterBar", filterBar);
            // Returns the castle that the town's building owner holds after Init. The tests crown
            // and inspect this instance, not the asset built above.
            return town.BuildingOwner.Castle;
        }

        /// <summary>A noble resident of the kingdom (its classes as ClassesOwner.Init leaves them), with the castle's skill and a portrait without age steps.</summary>
        static Resident Noble(string id, int age, Resident mother = null)
        {
            // The resident is created in the kingdom with the given id and age; Castle() must have
            // run first.
            Resident villager = Folk.Resident(id, age);
            if (mother != null)
            {
                // A child joins its mother's family and is added to both her legacy and family
                // child lists, which is where the castle finds children to seat and an heir to
                // name.
                villager.BeWelcomedBy(mother, null, false);
                mother.Legacy.Relative.Children.Add(villager);
                mother.Family.Children.Add(villager);
            }
            PortraitIdentity portrait = new PortraitIdentity();
            World.Set(portrait, "<AgeSteps>k__BackingField", new Dictionary<AgeStepId, PortraitAgeStep>());
            Folk.Prop(villager.Identity.PhysicalIdentity, "PortraitIdentity", portrait);
            Folk.Prop(villager.ClassesOwner, "CurrentClass", Nobility);
            Folk.Prop(villager.ClassesOwner, "Classes", new[] { Nobility });
            Folk.Prop(villager.ClassesOwner, "ClassesIds", new[] { "Noble" });
            // ExistingClassIds is a static list that outlives each test, so "Noble" is added only
            // when it is missing and repeated calls do not duplicate it.
            if (!ClassesOwner.ExistingClassIds.Contains("Noble"))
                ClassesOwner.ExistingClassIds.Add("Noble");
            return villager;
        }

        /// <summary>
        /// Crowning seats the queen, moves her family into the castle, makes the prince heir, and
        /// starts taxes that pay out on the 30th day after crowning.
        /// </summary>
        [Fact]
        public void A_crowned_sovereign_takes_the_crown_names_an_heir_and_raises_taxes_each_cycle()
        {
            Castle castle = Castle();
            Resident queen = Noble("Queen", 40), prince = Noble("Prince", 20, queen);
            Resource gold = TownManager.Instance.ResourcesOwner.GetResourceById("Gold");

            // Thirty days with no sovereign add no gold.
            Fixture.PassDays(30);
            Assert.Equal(0, gold.CurrentValue);
            Assert.True(castle.TryCrownVillager(queen));

            Assert.Same(queen, castle.OwnerSlot.Villager);
            Assert.Same(castle, queen.Family.Liveable);
            Assert.Same(prince, castle.ChildSlots[0].Villager);
            Assert.Same(queen, castle.LinkedHeritableTitle.Owner);
            Assert.Same(prince, castle.LinkedHeritableTitle.Heir);
            // Two nobles at level 1 give 2 * 5 = 10 gold of tax production.
            Assert.Equal(10, gold.ResourceProduction.GetTaxesProduction());
            // The tax timer counts from the crowning: 29 days pay nothing, and the 30th pays the
            // 10 gold.
            Fixture.PassDays(29);
            Assert.Equal(0, gold.CurrentValue);
            Fixture.PassDays(1);
            Assert.Equal(10, gold.CurrentValue);
        }

        /// <summary>
        /// Tax levels are changed through the debug console, which only knows the command after
        /// RegisterAssemblyCommands.
        /// </summary>
        [Fact]
        public void Taxes_follow_the_level_set_from_the_console_and_stop_without_a_sovereign()
        {
            Castle castle = Castle();
            Resident queen = Noble("Queen", 40);
            Resource gold = TownManager.Instance.ResourcesOwner.GetResourceById("Gold");
            TPLib.Debugging.DebugManager console = new GameObject("Console").AddComponent<TPLib.Debugging.DebugManager>();
            console.RegisterAssemblyCommands();
            castle.TryCrownVillager(queen);
            // With the queen as the only noble, level 1 yields 1 * 5 = 5.
            Assert.Equal(5, gold.ResourceProduction.GetTaxesProduction());

            Assert.True(console.ExecuteCommand("CastleTaxesChangeLevel Noble 0"));
            Assert.Equal(0, gold.ResourceProduction.GetTaxesProduction());
            // Level 2 does not exist, since there are only indexes 0 and 1, so the category stays
            // at level 0.
            console.ExecuteCommand("CastleTaxesChangeLevel Noble 2");
            Assert.Equal(0, castle.CastleTaxer.TaxCategories[0].CurrentTaxLevel);
            console.ExecuteCommand("CastleTaxesChangeLevel Noble 1");
            // 28 + 5 = 33 days at level 1 pay once at day 30 for 5 gold, and the 3 extra days stay
            // on the timer.
            Fixture.PassDays(28);
            Fixture.PassDays(5);
            Assert.Equal(5, gold.CurrentValue);
            Assert.Equal(3, castle.CastleTaxer.CurrentTimer);

            // Emptying the owner slot stops taxes: nothing can be earned, production drops to 0,
            // and 30 more days leave the timer frozen at 3.
            castle.OwnerSlot.ChangeVillager(null);
            Assert.False(castle.CastleTaxer.CanEarnTaxes);
            Assert.Equal(0, gold.ResourceProduction.GetTaxesProduction());
            Fixture.PassDays(30);
            Assert.Equal(3, castle.CastleTaxer.CurrentTimer);
        }

        /// <summary>
        /// Crowns the queen, sets tax level 0, lets 12 days pass, then saves and reloads the
        /// building owner and checks what the new castle instance restores.
        /// </summary>
        [Fact]
        public void A_loaded_castle_has_its_sovereign_heir_tax_level_and_timer_back()
        {
            Castle castle = Castle();
            Resident queen = Noble("Queen", 40), prince = Noble("Prince", 20, queen);
            castle.TryCrownVillager(queen);
            castle.CastleTaxer.TaxCategories[0].ChangeTaxLevel(0);
            Fixture.PassDays(12);
            BuildingOwner owner = TownManager.Instance.BuildingOwner;
            // The building owner's state is serialized and run through TownWorld.SaveAndLoad, and
            // the result is what the new owner loads from.
            var save = TownWorld.SaveAndLoad<BuildingOwner.BuildingOwnerSerialized>(owner.Serialize());
            // As a loaded run, the villagers come back first, then the buildings.
            TownManager.Instance.VillagerOwner.LivingVillagers.Clear();
            // Both villager lists are cleared and the queen and prince are re-created as new
            // objects with the same ids. The loaded castle must resolve its slots to these new
            // instances, not to the old ones.
            TownManager.Instance.VillagerOwner.VillagersHistory.Clear();
            queen = Noble("Queen", 40);
            prince = Noble("Prince", 20, queen);

            // A fresh BuildingOwner replaces the town's, is copied from the old one as a template,
            // then inits and deserializes from the save, in that order.
            BuildingOwner loaded = ScriptableObject.CreateInstance<BuildingOwner>();
            World.Set(TownManager.Instance, "<BuildingOwner>k__BackingField", loaded);
            loaded.Copy(owner);
            loaded.Init(save);
            loaded.Deserialize(save);

            Castle loadedCastle = loaded.Castle;
            Assert.NotSame(castle, loadedCastle);
            Assert.Same(queen, loadedCastle.OwnerSlot.Villager);
            Assert.Same(loadedCastle, queen.Family.Liveable);
            Assert.Same(prince, loadedCastle.ChildSlots[0].Villager);
            Assert.Same(prince, loadedCastle.HeirSlot.Villager);
            Assert.Equal(0, loadedCastle.CastleTaxer.TaxCategories[0].CurrentTaxLevel);
            // Twelve days passed since the crowning, so the restored timer reads 12.
            Assert.Equal(12, loadedCastle.CastleTaxer.CurrentTimer);
        }

        /// <summary>
        /// When the castle popup is the opened popup, crowning the potential sovereign only raises
        /// OnSovereignCrowning and pauses time. The queen is seated later by RefreshNewSovereign,
        /// which also resumes time.
        /// </summary>
        [Fact]
        public void Crowning_the_potential_sovereign_while_the_castle_popup_is_open_waits_paused_for_the_animation()
        {
            Castle castle = Castle();
            Resident queen = Noble("Queen", 40);
            Kingdom.Run.Timing.TimeManager time = Kingdom.Run.Timing.TimeManager.Instance;
            World.Set(time, "availableSpeedsList", TownWorld.Speeds(24f));
            // Time needs its speed list set and Init called before Play, so that pausing and
            // resuming can be checked.
            time.Init();
            time.Play();
            bool crowning = false;
            castle.OnSovereignCrowning += () => crowning = true;
            castle.PotentialSovereignSlot.ChangeVillager(queen);
            // Pushing the castle popup onto the opened-popup stack is what makes the crowning
            // wait.
            Kingdom.Application.Generic.Popup.Popup.OpenedPopup.Push(UILinker.Instance.CastlePopup);

            castle.PotentialSovereignSlot.CrownPotentialSovereign();

            Assert.True(crowning);
            Assert.True(time.AvailableSpeedsList.IsPaused);
            // The owner slot stays empty until RefreshNewSovereign runs.
            Assert.Null(castle.OwnerSlot.Villager);
            castle.RefreshNewSovereign();
            Assert.Same(queen, castle.OwnerSlot.Villager);
            Assert.Null(castle.PotentialSovereignSlot.Villager);
            Assert.False(time.AvailableSpeedsList.IsPaused);
        }

        /// <summary>
        /// The prince is 10, a minor, so when the queen's family leaves the castle the crown passes
        /// to him in a new family of his own, with the queen as regent. The regency ends when he
        /// reaches the adult age step.
        /// </summary>
        [Fact]
        public void When_the_sovereigns_family_leaves_a_minor_heir_reigns_in_a_family_of_his_own_under_a_regent_until_coming_of_age()
        {
            Castle castle = Castle();
            Resident queen = Noble("Queen", 40), prince = Noble("Prince", 10, queen);
            castle.TryCrownVillager(queen);
            bool cameOfAge = false;
            castle.OnSovereignBecameAnAdult += () => cameOfAge = true;

            // Passing a null family removes the reigning family from the castle, which starts the
            // succession.
            castle.ChangeFamily(null);

            Assert.Same(prince, castle.OwnerSlot.Villager);
            Assert.Same(prince, castle.LinkedHeritableTitle.Owner);
            Assert.Same(castle, prince.Family.Liveable);
            Assert.NotSame(queen.Family, prince.Family);
            Assert.True(castle.IsNeedingRegency);
            Assert.Same(queen, castle.RegentSlot.Villager);
            Assert.True(castle.PartnerSlot.IsLocked);
            // During the regency, the heir's mentor slot is the regent slot.
            Assert.Same(castle.RegentSlot, castle.HeirSlot.LinkedMentorSlot);

            prince.Identity.PhysicalIdentity.PhysicalAging.Age = 16;
            // Age 16 is set and the Adult age step event is raised by hand; the castle reacts to
            // the event, not to the age value.
            Folk.Raise(prince.Identity.PhysicalIdentity.PhysicalAging, "OnAgeStepChanged", AgeStepId.Adult);

            Assert.True(cameOfAge);
            Assert.Null(castle.RegentSlot.Villager);
            Assert.True(castle.RegentSlot.IsLocked);
            Assert.False(castle.PartnerSlot.IsLocked);
            // Once he is an adult, the regent slot is emptied and locked, the partner slot
            // unlocks, and the heir's mentor becomes the sovereign slot.
            Assert.Same(castle.SovereignSlot, castle.HeirSlot.LinkedMentorSlot);
        }

        [Fact]
        public void An_overthrown_sovereign_is_exiled_and_the_crown_passes_to_no_one()
        {
            Castle castle = Castle();
            Resident queen = Noble("Queen", 40), prince = Noble("Prince", 20, queen);
            castle.TryCrownVillager(queen);
            bool overthrown = false;
            castle.OnSovereignOverthrown += () => overthrown = true;
            TPLib.Debugging.DebugManager console = new GameObject("Console").AddComponent<TPLib.Debugging.DebugManager>();
            console.RegisterAssemblyCommands();

            // The console command overthrows the sovereign: the queen is exiled, the title has no
            // owner, and the prince's family no longer lives in the castle.
            Assert.True(console.ExecuteCommand("CastleOverthrowSovereign"));

            Assert.True(overthrown);
            Assert.True(queen.IsExiled);
            Assert.True(castle.IsEmpty);
            Assert.Null(castle.OwnerSlot.Villager);
            Assert.Null(castle.LinkedHeritableTitle.Owner);
            Assert.Null(prince.Family.Liveable);
        }

        [Fact]
        public void A_second_reign_is_counted_from_its_own_crowning_for_the_sovereignty_time_objective()
        {
            Castle castle = Castle();
            Resident queen = Noble("Queen", 40), king = Noble("King", 40);
            // The page is the only resident left once both sovereigns are exiled.
            Noble("Page", 20); // stays in town, so the run goes on when both are exiled
            var reignOfTenDays = World.Set(new SovereigntyTimeCondition(), "targetedAmountOfDays", 10);
            // The objective has one condition, a reign of 10 days, and is tracked by a
            // TrackedDataManager with no data trackers, using Gold as prestige resource.
            Objective objective = RunStart.Asset<Objective>("id", "Reign", "difficulty", ScriptableObject.CreateInstance<ObjectiveDifficulty>());
            World.Set(World.Get<ObjectiveConditions>(objective, "objectiveConditions"), "conditions", new ObjectiveCondition[] { reignOfTenDays });
            TrackedDataManager tracked = RunStart.Add<TrackedDataManager>("refDataTrackersOwner", RunStart.Asset<DataTrackersOwner>("dataTrackers", new FloatDataTracker[0]),
                "refObjectivesOwner", RunStart.Asset<ObjectivesOwner>("objectives", new[] { objective }, "prestigeResource", TownManager.Instance.ResourcesOwner.GetResourceById("Gold")));
            tracked.Init();
            // The run starts after the tracker inits, so the objective is live when the crownings
            // happen.
            TownWorld.StartRun();

            castle.TryCrownVillager(queen);
            Folk.SetDate(TimeManager.Instance, new System.DateTime(1001, 1, 4));
            castle.OverthrowSovereign();
            Folk.SetDate(TimeManager.Instance, new System.DateTime(1001, 2, 1));
            // The king is crowned on 1 February and overthrown on 11 February, ten days later,
            // which is exactly the target. His reign alone completes the objective.
            castle.TryCrownVillager(king);
            Folk.SetDate(TimeManager.Instance, new System.DateTime(1001, 2, 11));
            castle.OverthrowSovereign();

            Assert.True(tracked.ObjectivesOwner.GetObjectiveById("Reign").IsCompleted);
        }
    }
}
