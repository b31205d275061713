/*
 * Checks a town's resources on their own: stock limits and wasted overflow, buying a larger stock,
 * how the yearly productions of several worker slots add up into a status, and resource groups
 * that stand for their members. Slot makes bare worker slots that serve as production sources.
 */
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Resource;
using Xunit;
using static Kingdom.Run.Resource.ResourceProduction;
using BuildingAsset = Kingdom.Run.Building.Building;

namespace Kingdom.Tests.Building
{
    public class ResourceTests : WorldTest
    {
        [Fact]
        public void StockedResource_StartsAtItsValue_AndWastesWhatOverflowsTheStock()
        {
            ResourcesOwner owner = Fixture.Resources(Fixture.Town(), Fixture.Resource("Food", 40, 100));
            Resource food = owner.GetResourceById("Food");
            int wasted = 0;
            // The event reports each amount lost beyond the stock, and the handler sums them into
            // the waste total.
            food.OnProductionWasted += (id, lost) => wasted += lost;

            Assert.Equal(40, food.CurrentValue);
            // 40 + 75 exceeds the 100 stock, so only 60 goes in: the call returns 60 and 15 is
            // reported wasted.
            Assert.Equal(60, owner.IncreaseResource("Food", 75));
            Assert.Equal(15, wasted);
            // Using 130 of 100 takes only what is there and returns −100. Adding −5 to an empty
            // stock changes nothing and returns 0.
            Assert.Equal(-100, owner.UseResource("Food", 130));
            Assert.Equal(0, owner.IncreaseResource("Food", -5));
        }

        [Fact]
        public void IncreaseMaxStock_PaysThePriceFormula_OnlyWhenPayable()
        {
            Resource goldAsset = Fixture.Resource("Gold", 80);
            ResourcesOwner owner = Fixture.Resources(Fixture.Town(), goldAsset, Fixture.Resource("Food", 0, 100, goldAsset, "CurrentMaxStock / 2"));
            Resource food = owner.GetResourceById("Food");

            // The first raise costs 100 / 2 = 50 gold, leaving 30, and lifts the stock to 125. The
            // second would cost 62, more than the 30 left, so neither value moves.
            food.IncreaseMaxStock();
            Assert.Equal(125, food.CurrentMaxStock);
            Assert.Equal(30, owner.GetResourceById("Gold").CurrentValue);

            food.IncreaseMaxStock();
            Assert.Equal(125, food.CurrentMaxStock);
            Assert.Equal(30, owner.GetResourceById("Gold").CurrentValue);
        }

        [Fact]
        public void Production_SumsSourcesPerType_CastleUnderItsOwnType_AndDropsRemovedSources()
        {
            ResourcesOwner owner = Fixture.Resources(Fixture.Town(), Fixture.Resource("Food", 10, 100));
            Resource food = owner.GetResourceById("Food");
            WorkerSlot mill = Slot("Mill", 0), castle = Slot("Castle", 0), bakery = Slot("Bakery", 1);

            // The mill and castle add 30 + 10 = 40 production, and the castle slot's 10 is also
            // counted under the Castle type. With −48 consumption and 10 in stock, the status is
            // Pending.
            food.ChangeProduction(mill, ResourceProductionType.BuildingProduction, 30);
            food.ChangeProduction(castle, ResourceProductionType.BuildingProduction, 10);
            food.ChangeProduction(bakery, ResourceProductionType.BuildingConsumption, -48);
            Assert.Equal(40, food.ResourceProduction.GetBuildingProduction());
            Assert.Equal(10, food.ResourceProduction.Productions.GetTypeProduction(ResourceProductionType.Castle));
            Assert.Equal(Resource.EnumStatus.Pending, food.GetProductionStatus());

            // Calling again for the same slot replaces its 30 with 20 instead of adding. The total
            // becomes 20 + 10 − 48 = −18, which the stock of 10 no longer covers, so the status is
            // Insufficient.
            food.ChangeProduction(mill, ResourceProductionType.BuildingProduction, 20);
            Assert.Equal(Resource.EnumStatus.Insufficient, food.GetProductionStatus());

            // int.MinValue removes the bakery as a source instead of being added, leaving 20 + 10
            // = 30.
            food.ChangeProduction(bakery, ResourceProductionType.BuildingConsumption, int.MinValue);
            Assert.Equal(30, food.ResourceProduction.GetTotalProduction());
            Assert.Equal(Resource.EnumStatus.Sufficient, food.GetProductionStatus());
        }

        internal static WorkerSlot Slot(string buildingId, int index)
        {
            BuildingAsset building = UnityEngine.ScriptableObject.CreateInstance<BuildingAsset>();
            World.Set(building, "id", buildingId);
            WorkerSlot slot = new WorkerSlot(building);
            // The index goes into the slot's unique identifier, which keeps slots apart as
            // production sources.
            slot.CreateUniqueIdentifier(index);
            return slot;
        }
    
        [Fact]
        public void ResourceGroup_HoldsTheSumOfItsMembers_AndStandsForThemOnlyWhenAllAreThere()
        {
            Resource fish = Fixture.Resource("Fish", 5, 100), meat = Fixture.Resource("Meat", 3, 100), wood = Fixture.Resource("Wood", 0);
            ResourceGroup food = World.Set(UnityEngine.ScriptableObject.CreateInstance<ResourceGroup>(), "groupedResources", new[] { fish, meat });
            World.Set(food, "id", "Food");
            ResourcesOwner owner = Fixture.Resources(Fixture.Town(), fish, meat, wood, food);

            // The group's value is the sum of its members: 15 fish + 3 meat = 18, then 15 + 0 = 15
            // after the meat is used.
            owner.IncreaseResource("Fish", 10);
            Assert.Equal(18, owner.GetResourceById("Food").CurrentValue);
            owner.UseResource("Meat", 3);
            Assert.Equal(15, owner.GetResourceById("Food").CurrentValue);
            // When every member of a group is in the list, the members are replaced by the group,
            // placed after the other entries. With meat missing, the list stays as it was.
            Assert.Equal(new[] { "Wood", "Food" }, System.Array.ConvertAll(owner.FilterByResourceGroups(new[] { fish, wood, meat }), r => r.Id));
            Assert.Equal(new[] { "Fish", "Wood" }, System.Array.ConvertAll(owner.FilterByResourceGroups(new[] { fish, wood }), r => r.Id));
        }
    }
}
