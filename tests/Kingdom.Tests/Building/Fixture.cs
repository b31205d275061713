using Kingdom.Application.Formula;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Stat.CustomizedStat;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using UnityEngine;
using BuildingAsset = Kingdom.Run.Building.Building;

namespace Kingdom.Tests.Building
{
    /// <summary>
    /// The managers and owners of a run that the jobs of buildings, resources, services and stats
    /// call, set up as SceneLoader.Awake and TownManager.Init would, with data built in code.
    /// </summary>
    internal static class Fixture
    {
        public static TownManager Town()
        {
            EnumSubCategoryExtension.InitEnumSubcategories(typeof(ResourceProduction.ResourceProductionType));
            var managers = new GameObject("Managers");
            managers.AddComponent<SceneLoader>();
            managers.AddComponent<TimeManager>();
            managers.AddComponent<FormulaManager>();
            World.Set(managers.AddComponent<SoundManager>(), "ambiancePlayer", managers.AddComponent<AmbiancePlayer>());
            TownManager town = managers.AddComponent<TownManager>();
            World.Set(town, "<VillagerOwner>k__BackingField", World.Set(ScriptableObject.CreateInstance<Kingdom.Run.Villager.VillagersOwner>(), "adultAge", 16));
            return town;
        }

        /// <summary>A resource asset; a stock gives it a price to raise the stock, paid in priceResource.</summary>
        public static Resource Resource(string id, int startValue, int startMaxStock = 0, Resource priceResource = null, string priceFormula = "0")
        {
            Resource resource = ScriptableObject.CreateInstance<Resource>();
            World.Set(resource, "id", id);
            World.Set(resource, "startValue", startValue);
            if (startMaxStock > 0)
            {
                World.Set(resource, "hasStock", true);
                World.Set(resource, "startMaxStock", startMaxStock);
                World.Set(resource, "resourceIncreaseStockCost", Formula(new ResourceIncreaseStockCost(priceResource, 1, false), "priceFormula", priceFormula));
            }
            return resource;
        }

        /// <summary>Copies and inits a ResourcesOwner from the given templates, as TownManager.Init does.</summary>
        public static ResourcesOwner Resources(TownManager town, params Resource[] references)
        {
            ResourcesOwner template = ScriptableObject.CreateInstance<ResourcesOwner>();
            World.Set(template, "resourceReferences", references);
            ResourcesOwner owner = ScriptableObject.CreateInstance<ResourcesOwner>();
            World.Set(town, "<ResourcesOwner>k__BackingField", owner);
            owner.Copy(template);
            owner.Init();
            return owner;
        }

        public static T Formula<T>(T target, string field, string text)
        {
            Formula formula = new Formula();
            World.Set(formula, "formula", text);
            return World.Set(target, field, formula);
        }
    
        /// <summary>A building asset of type T: costs, slots and production effects whose time formula is BaseTime.</summary>
        public static T Building<T>(string id, ResourceCost[] costs = null, params BuildingSlot[] slots) where T : BuildingAsset
        {
            T building = ScriptableObject.CreateInstance<T>();
            World.Set(building, "id", id);
            World.Set(building, "resourceCosts", costs);
            World.Set(building, "buildingSlots", slots);
            World.Set(building, "studentSlotsPerMentor", new StudentSlot[0]);
            World.Set(building, "buildingUpgrades", new BuildingUpgrades());
            World.Set(building, "buildingEffects", World.Set(new BuildingEffects(), "buildingProductionEffects", Formula(new BuildingProductionEffects(), "timeToProduceFormula", "BaseTime")));
            return building;
        }

        /// <summary>One timeline building its buildings in the given order, the first startLevel of them at start.</summary>
        public static BuildingsTimeline Timeline(int startLevel, params BuildingAsset[] buildings)
        {
            BuildingsTimeline timeline = ScriptableObject.CreateInstance<BuildingsTimeline>();
            World.Set(timeline, "startBuildingLevel", startLevel);
            World.Set(timeline, "buildingsPaths", new[] { World.Set(ScriptableObject.CreateInstance<BuildingsPath>(), "buildings", buildings) });
            return timeline;
        }

        /// <summary>Copies and inits a BuildingOwner from the given templates, as TownManager.Init does.</summary>
        public static BuildingOwner Buildings(TownManager town, BuildingAsset[] legalBuildings, params BuildingsTimeline[] timelines)
            => Buildings(town, legalBuildings, null, timelines);

        public static BuildingOwner Buildings(TownManager town, BuildingAsset[] legalBuildings, System.Collections.Generic.SortedList<int, IllegalBuilding> illegalBuildings, params BuildingsTimeline[] timelines)
        {
            BuildingOwner template = ScriptableObject.CreateInstance<BuildingOwner>();
            World.Set(template, "legalBuildings", legalBuildings);
            World.Set(template, "illegalBuildings", illegalBuildings);
            World.Set(template, "buildingsTimelines", timelines);
            BuildingOwner owner = ScriptableObject.CreateInstance<BuildingOwner>();
            World.Set(town, "<BuildingOwner>k__BackingField", owner);
            owner.Copy(template);
            owner.Init();
            return owner;
        }

        /// <summary>The builder whose tickets discount the costs, paid in the given tickets resource.</summary>
        public static Builder Builder(Resource tickets, float discount)
        {
            Builder builder = Building<Builder>("Builder");
            World.Set(builder, "refTicketsResource", tickets);
            return World.Set(builder, "ticketDiscountValue", discount);
        }
    
        /// <summary>A worker slot template, locked behind the given costs when there are some.</summary>
        public static WorkerSlot Slot(params ResourceCost[] unlockCosts)
        {
            WorkerSlot slot = new WorkerSlot(null);
            World.Set(slot, "isLocked", unlockCosts.Length > 0);
            return World.Set(slot, "unlockCosts", unlockCosts);
        }

        /// <summary>An efficiency upgrade of the first produced resource: each level costs its price and adds its boost.</summary>
        public static EfficiencyBuildingUpgrade Upgrade(string id, Resource priceResource, params (int price, float boost)[] levels)
        {
            EfficiencyBuildingUpgrade upgrade = ScriptableObject.CreateInstance<EfficiencyBuildingUpgrade>();
            World.Set(upgrade, "refId", id);
            var leveled = new BuildingLeveledUpgrade[levels.Length];
            for (int i = 0; i < levels.Length; i++)
            {
                var effects = World.Set(new BuildingUpgradeEffects(), "refUgradeEffects", new BuildingUpgradeEffect[] { World.Set(new BoostProductionUpgradeEffect(), "refBoostPercentage", levels[i].boost) });
                leveled[i] = World.Set(World.Set(new BuildingLeveledUpgrade(), "refUnlockCost", new ResourceCost(priceResource, levels[i].price, false)), "refLevelEffects", effects);
            }
            return World.Set(upgrade, "refUpgradeLevels", leveled);
        }
    
        /// <summary>Raises the days passed, as TimeManager does when the date moves on.</summary>
        public static void PassDays(int days) => World.Get<System.Action<int>>(TimeManager.Instance, "OnAmountOfDaysPassed")(days);
    
        public static T Stat<T>(string id, Vector2 boundaries) where T : Stat
        {
            T stat = ScriptableObject.CreateInstance<T>();
            World.Set(stat, "id", id);
            return World.Set(stat, "boundaries", typeof(T) == typeof(FloatStat) ? boundaries : (object)new Vector2Int((int)boundaries.x, (int)boundaries.y));
        }

        public static CustomizedStat Start(Stat stat, float value) => World.Set(new SpecifiedStartValueStat { StartValue = value }, "stat", stat);

        /// <summary>Copies and inits a StatsOwner of the given stats and groups, as Villager.Copy/Init do.</summary>
        public static StatsOwner Stats(Kingdom.Application.Generic.ICanDie canDie, CustomizedStat[] stats, params StatGroup[] groups)
        {
            StatsOwner template = ScriptableObject.CreateInstance<StatsOwner>();
            World.Set(template, "customizedStats", stats);
            World.Set(template, "customizedSkills", new CustomizedStatGroup());
            World.Set(template, "groupedStatsReferences", groups);
            StatsOwner owner = ScriptableObject.CreateInstance<StatsOwner>();
            owner.CanDieOwner = canDie;
            owner.Copy(template);
            owner.Init();
            return owner;
        }

        /// <summary>A living villager (Villager tests' Folk) with the given stats, relations and a portrait without age steps.</summary>
        public static Kingdom.Run.Villager.Villager Worker(string id, params CustomizedStat[] stats)
        {
            Kingdom.Run.Villager.Villager villager = Kingdom.Tests.Villager.Folk.Villager(id);
            PortraitIdentity portrait = new PortraitIdentity();
            World.Set(portrait, "<AgeSteps>k__BackingField", new System.Collections.Generic.Dictionary<Kingdom.Run.Villager.Identity.AgeStepId, PortraitAgeStep>());
            World.Set(villager.Identity.PhysicalIdentity, "<PortraitIdentity>k__BackingField", portrait);
            World.Set(villager, "<StatsOwner>k__BackingField", Stats(villager, stats));
            villager.SocialRelations = new SocialRelations();
            return villager;
        }
    
        /// <summary>A service asset starting at the given value, with one step from 0 and one from 50.</summary>
        public static Kingdom.Run.Service.Service Service(string id, float startValue)
        {
            var service = ScriptableObject.CreateInstance<Kingdom.Run.Service.Service>();
            World.Set(service, "id", id);
            World.Set(service, "startValue", startValue);
            return World.Set(service, "serviceSteps", new System.Collections.Generic.SortedList<int, Kingdom.Run.Service.ServiceStep> { { 0, new Kingdom.Run.Service.ServiceStep() }, { 50, new Kingdom.Run.Service.ServiceStep() } });
        }

        /// <summary>Copies and inits a ServicesOwner from the given templates, as TownManager.Init does.</summary>
        public static Kingdom.Run.Service.ServicesOwner Services(TownManager town, params Kingdom.Run.Service.Service[] services)
        {
            var template = World.Set(ScriptableObject.CreateInstance<Kingdom.Run.Service.ServicesOwner>(), "services", services);
            var owner = ScriptableObject.CreateInstance<Kingdom.Run.Service.ServicesOwner>();
            World.Set(town, "<ServicesOwner>k__BackingField", owner);
            owner.Copy(template);
            owner.Init();
            return owner;
        }
    }
}
