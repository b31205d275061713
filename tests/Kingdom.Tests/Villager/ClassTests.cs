/*
 * Checks that changing a villager's class from the debug console swaps what the villager produces
 * and provides. The test builds an Artisan class that makes bread and gives Health, and adds it to
 * the adult template's default classes. It then turns cheats on and runs the ClassChange command.
 * Finally it reads the town's resource productions and service value.
 */
using Kingdom.Run.Resource;
using Kingdom.Run.Service;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using TPLib.Debugging;
using UnityEngine;
using Xunit;
using Class = Kingdom.Run.Villager.Class.Class;
using VillagerAsset = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Villager
{
    public class ClassTests : WorldTest
    {
        // The console's cheats stay on for the whole process: they are put back after the test.
        public override void Dispose()
        {
            DebugManager.CheatsActivated = false;
            base.Dispose();
        }

        [Fact]
        public void A_class_changed_from_the_console_brings_its_production_and_needs()
        {
            TownManager town = Templates.Town();
            Resource gold = town.ResourcesOwner.GetResourceById("Gold"), bread = town.ResourcesOwner.GetResourceById("Bread");
            Class artisan = World.Set(ScriptableObject.CreateInstance<Class>(), "id", "Artisan");
            World.Set(artisan, "classProduction", World.Set(new Class.ClassProductions(), "resourceAmount", new ResourceAmount(bread, 3)));
            World.Set(artisan, "classServices", new[] { World.Set(World.Set(new QuantifiedService(), "service", town.ServicesOwner.GetServiceById("Health")), "serviceAmount", 5f) });
            VillagerAsset adult = Templates.Villager("Adult", new Vector2Int(20, 20));
            ClassesOwner classes = World.Get<ClassesOwner>(adult, "classesOwner");
            // Appends the Artisan to the adult template's existing default classes, which keep
            // their order in front of it, so ClassChange can find the class by its id.
            World.Set(classes, "defaultClasses", World.Get<ClassesOwner.DefaultClass[]>(classes, "defaultClasses").Append(World.Set(new ClassesOwner.DefaultClass(), "villagerClass", artisan)).ToArray());
            // The baby and adult templates go to Templates.Owner, and the test requires exactly
            // one living villager from them, Ann, who starts as a Peasant.
            VillagerAsset ann = Assert.Single(Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)), adult).LivingVillagers);
            DebugManager console = new GameObject("Console").AddComponent<DebugManager>();
            console.RegisterAssemblyCommands();
            // ClassChange is run only after cheats are turned on, and each assertion on
            // ExecuteCommand requires the command to be accepted.
            Assert.True(console.ExecuteCommand("CheatsActivated 1"));

            Assert.True(console.ExecuteCommand($"ClassChange {ann.Id} Artisan"));

            // The tuple pairs the new current class with the id remembered as the previous one, so
            // both moves are checked in one assertion.
            Assert.Equal(("Artisan", "Peasant"), (ann.ClassesOwner.CurrentClass.Id, ann.ClassesOwner.PreviousClassId));
            // Ann was the only peasant, so gold from peasants drops to 0 once she leaves the
            // class. Bread from artisans is no longer 0, now that she produces through the bread
            // amount of 3 set above.
            Assert.Equal((0, 36), (gold.ResourceProduction.GetPeasantProduction(), bread.ResourceProduction.GetArtisanProduction()));
            // The Health service's value becomes the class's 5 points, which the class now
            // provides to the town.
            Assert.Equal(5, town.ServicesOwner.GetServiceById("Health").CurrentValue);
        }
    }
}
