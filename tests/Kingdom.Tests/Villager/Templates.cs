using Kingdom.Application.Generic;
using Kingdom.Run.Couple;
using Kingdom.Run.Resource;
using Kingdom.Run.Service;
using Kingdom.Run.Stat;
using Kingdom.Run.Stat.CustomizedStat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Citizen;
using Kingdom.Run.Villager.Citizen.Need;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Villager.GenerationScore;
using Kingdom.Run.Villager.GenerationScore.ScoreActionEffect;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.Legacy;
using Kingdom.Run.Villager.Profiling;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Topic;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Kingdom.Tests.Building;
using UnityEngine;
using Citizen = Kingdom.Run.Villager.Citizen.Citizen;
using Class = Kingdom.Run.Villager.Class.Class;
using Identity = Kingdom.Run.Villager.Identity.Identity;
using Stat = Kingdom.Run.Stat.Stat;
using Topic = Kingdom.Run.Villager.Topic.Topic;
using Trait = Kingdom.Run.Villager.Trait.Trait;
using VillagerAsset = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Villager
{
    /// <summary>
    /// The smallest templates a full villager is built from by Villager.Copy/Init, and the town
    /// parts they reach (settings, name pool, portrait prefab, need levels), set up as
    /// SettingsLinker.Init and TownManager.Init would.
    /// </summary>
    internal static class Templates
    {
        /// <summary>
        /// Folk's kingdom plus what villager creation reads: gold (the class production), health
        /// (the class service), a name pool of Ann, Bob and the last names Smith, Jones and Brown
        /// (each drawn once before any comes again), a portrait prefab, a need of bread from level
        /// 1, the personality traits Brave and Kind, YoungParent and the matrimony relations among
        /// the town's traits, and the topics Music and Hunting.
        /// </summary>
        public static TownManager Town()
        {
            Folk.Clock();
            TownManager town = Folk.Kingdom();
            Folk.Resources(town, "Gold", "Bread");
            Fixture.Services(town, Fixture.Service("Health", 0));

            VillagerNamePool pool = ScriptableObject.CreateInstance<VillagerNamePool>();
            pool.Copy(World.Set(World.Set(World.Set(ScriptableObject.CreateInstance<VillagerNamePool>(),
                "femaleFirstNames", Names("Ann")), "maleFirstNames", Names("Bob")), "lastNames", Names("Smith", "Jones", "Brown")));
            pool.Init();
            Folk.Prop(town, "VillagerNamePool", pool);

            GameObject prefab = new GameObject("Portrait");
            prefab.SetActive(false);
            VillagerPortraitRenderer renderer = World.Set(prefab.AddComponent<VillagerPortraitRenderer>(), "ageStepParents", new AgeStepParent[0]);
            World.Set(renderer, "renderCamera", Camera());
            World.Set(renderer, "smallRenderCamera", Camera());
            prefab.SetActive(true);
            World.Set(town, "portraitRendererPrefab", renderer);
            World.Set(town, "portraitParent", new GameObject("Portraits").transform);

            Need bread = World.Set(ScriptableObject.CreateInstance<Need>(), "resourceNeeded", town.ResourcesOwner.GetResourceById("Bread"));
            NeedLevelDistribution.NeedLevel level = World.Set(World.Set(new NeedLevelDistribution.NeedLevel(), "levelNeeded", new Vector2Int(1, 9)),
                "need", new List<QuantifiedNeed> { World.Set(World.Set(new QuantifiedNeed(), "need", bread), "amountNeeded", 1) });
            World.Set(town, "needLevelDistribution", World.Set(ScriptableObject.CreateInstance<NeedLevelDistribution>(), "needLevels", new[] { level }));

            Trait homeless = town.TraitItems.HomelessTrait;
            List<RelationTrait> matrimony = World.Get<List<RelationTrait>>(World.Get<List<SocialRelationCategory>>(town.SocialRelationOwner, "socialRelationCategory")[0], "trait");
            Trait[] items = { homeless, Folk.Trait("Brave", category: Trait.EnumCategory.Identity), Folk.Trait("Kind", category: Trait.EnumCategory.Identity), Folk.Trait("YoungParent") };
            World.Set(Folk.TraitItems(town, items.Concat(matrimony).ToArray()), "homelessTrait", homeless);
            town.TraitItems.Init();
            TraitsSettings traits = World.Set(ScriptableObject.CreateInstance<TraitsSettings>(), "aspirationTraitsSettings",
                World.Set(ScriptableObject.CreateInstance<AspirationTraitsSettings>(), "refLinkedTraitsWithStat", new Tuple<Trait, Stat[]>[0]));
            TopicGlobalSettings topics = World.Set(ScriptableObject.CreateInstance<TopicGlobalSettings>(), "allTopicItems",
                World.Set(ScriptableObject.CreateInstance<ScriptableObjectsTopicItems>(), "items", new[] { Topic("Music"), Topic("Hunting") }));
            World.Set(topics, "likedTopicWeightSettings", Weights());
            World.Set(topics, "dislikedTopicWeightSettings", Weights());
            SettingsLinker settings = SettingsLinker.Instance ?? new GameObject("Settings").AddComponent<SettingsLinker>();
            World.Set(settings, "traitsSettings", traits);
            World.Set(settings, "topicGlobalSettings", topics);
            traits.Init();
            topics.Init();
            return town;
        }

        /// <summary>
        /// A villager template holding one of each part: a Peasant class producing 5 gold a month
        /// and needing 2 health, charisma (start value 3), morale (5) and health (100, losing 1 a
        /// month), one random personality trait at start, one liked and one disliked topic, two
        /// citizen levels (the second at 50 xp) starting at startLevel, ages in ageRange, the given
        /// sex (else random), a portrait step for each age step (babies, children at 6, teens at
        /// 13, adults at 16), a dating profile hiding charisma, and a generation score giving +1
        /// charisma to villagers scoring at least 1 (a point per trait).
        /// </summary>
        public static VillagerAsset Villager(string id, Vector2Int ageRange, int startLevel = 0, bool? female = null)
        {
            TownManager town = TownManager.Instance;
            VillagerAsset template = World.Set(ScriptableObject.CreateInstance<VillagerAsset>(), "scriptableId", id);

            Class peasant = World.Set(ScriptableObject.CreateInstance<Class>(), "id", "Peasant");
            World.Set(peasant, "classProduction", World.Set(new Class.ClassProductions(), "resourceAmount", new ResourceAmount(town.ResourcesOwner.GetResourceById("Gold"), 5)));
            World.Set(peasant, "classServices", new[] { World.Set(World.Set(new QuantifiedService(), "service", town.ServicesOwner.GetServiceById("Health")), "serviceAmount", 2f) });
            World.Set(template, "classesOwner", World.Set(ScriptableObject.CreateInstance<DeterminedClassOwner>(), "defaultClasses",
                new[] { World.Set(World.Set(new ClassesOwner.DefaultClass(), "villagerClass", peasant), "isDefault", true) }));

            Stat charisma = Fixture.Stat<IntStat>("Charisma", new Vector2(0, 10)), morale = Fixture.Stat<IntStat>("Morale", new Vector2(0, 10));
            HealthStat health = World.Set(World.Set(ScriptableObject.CreateInstance<HealthStat>(), "id", "Health"), "lostValue", Folk.Formula("1"));
            StatsOwner stats = World.Set(ScriptableObject.CreateInstance<StatsOwner>(), "customizedStats",
                new[] { Fixture.Start(charisma, 3), Fixture.Start(morale, 5), Fixture.Start(World.Set(health, "statStartBonus", morale), 100) });
            World.Set(World.Set(stats, "customizedSkills", new CustomizedStatGroup()), "healthStat", health);
            World.Set(template, "statsOwner", World.Set(stats, "groupedStatsReferences", new StatGroup[0]));

            TraitsOwner traits = World.Set(ScriptableObject.CreateInstance<TraitsOwner>(), "randomTraitAtStart",
                new[] { World.Set(new TraitsRandomPicker(), "amountRange", new Vector2Int(1, 1)) });
            World.Set(template, "traitsOwner", World.Set(traits, "traitLegacySettings", ScriptableObject.CreateInstance<TraitLegacySettings>()));

            World.Set(template, "resourcesOwner", World.Set(ScriptableObject.CreateInstance<ResourcesOwner>(), "resourceReferences", new Resource[0]));

            TopicsOwner topics = World.Set(World.Set(ScriptableObject.CreateInstance<TopicsOwner>(), "likedTopicsNb", 1), "dislikedTopicsNb", 1);
            World.Set(template, "refTopicsOwner", World.Set(topics, "refAvailableTopicItems", SettingsLinker.Instance.TopicGlobalSettings.AllTopicItems));

            World.Set(template, "refCitizen", World.Set(World.Set(ScriptableObject.CreateInstance<Citizen>(), "refCitizenLevels",
                new[] { new CitizenLevel(), World.Set(new CitizenLevel(), "refXPNeeded", 50f) }), "refStartLevel", startLevel));

            PhysicalAging aging = World.Set(new PhysicalAging(), "ageRange", ageRange);
            AgeStep[] steps = { Folk.Step(AgeStepId.Baby, 0), Folk.Step(AgeStepId.Child, 6), Folk.Step(AgeStepId.Teen, 13), Folk.Step(AgeStepId.Adult, 16) };
            World.Set(aging, "ageSteps", steps);
            PortraitIdentity portrait = World.Set(new PortraitIdentity(), "ageSteps", steps.Select(step => World.Set(new PortraitAgeStep(), "id", step.Id)).ToArray());
            PhysicalIdentity physical = World.Set(ScriptableObject.CreateInstance<PhysicalIdentity>(), "physicalAging", aging);
            World.Set(World.Set(physical, "isSexDetermined", female != null), "female", female ?? false);
            Identity identity = World.Set(ScriptableObject.CreateInstance<Identity>(), "refPhysicalIdentity", World.Set(physical, "portraitIdentity", portrait));
            World.Set(template, "identity", World.Set(identity, "refWeightedSexualOrientation", new Dictionary<PhysicalIdentity.Sex, int> { { PhysicalIdentity.Sex.Both, 1 } }));

            World.Set(template, "datingProfile", World.Set(ScriptableObject.CreateInstance<DatingProfile>(), "hiddenStats", new[] { charisma }));

            TraitScoreSettings traitScores = World.Set(ScriptableObject.CreateInstance<TraitScoreSettings>(), "refTraitQualityScores",
                new[] { World.Set(World.Set(new TraitQualityScore(), "quality", Trait.EnumQuality.Bad), "score", 1) });
            GenerationScoreResultAction bonus = World.Set(ScriptableObject.CreateInstance<GenerationScoreResultAction>(), "comparisonValue", 1);
            World.Set(bonus, "effects", new GenerationScoreActionEffect[] { World.Set(World.Set(new AddStatValueActionEffect(), "refTargetedStat", new[] { charisma }), "flatValueToAdd", 1) });
            VillagerGenerationScore score = World.Set(ScriptableObject.CreateInstance<VillagerGenerationScore>(), "refTraitScoreSettings", traitScores);
            World.Set(template, "refGenerationScore", World.Set(score, "refScoreResultActions", new[] { bonus }));
            return template;
        }

        /// <summary>
        /// The town's villagers owner built from its template as TownManager.Init does, generating
        /// the starting villagers and knowing the newborn template and every template by id.
        /// </summary>
        public static VillagersOwner Owner(VillagerAsset newBorn, params VillagerAsset[] atStart)
        {
            VillagersOwner template = OwnerTemplate(newBorn, atStart);
            VillagersOwner owner = ScriptableObject.CreateInstance<VillagersOwner>();
            owner.Copy(template);
            Folk.Prop(TownManager.Instance, "VillagerOwner", owner);
            owner.Init();
            return owner;
        }

        /// <summary>The town's villagers owner template: the villagers generated at start, the newborn template, every template by id.</summary>
        public static VillagersOwner OwnerTemplate(VillagerAsset newBorn, params VillagerAsset[] atStart)
        {
            VillagersOwner template = World.Set(ScriptableObject.CreateInstance<VillagersOwner>(), "villagersGeneratedAtStart", atStart);
            World.Set(template, "newBornVillager", newBorn);
            World.Set(template, "titleHereditySettings", TownManager.Instance.VillagerOwner.TitleHereditySettings);
            return World.Set(template, "villagerItems", World.Set(ScriptableObject.CreateInstance<ScriptableObjectsVillagerItems>(), "items", atStart.Append(newBorn).Distinct().ToArray()));
        }

        /// <summary>The villagers owner of a loaded game: copied from the same template, then filled from the save.</summary>
        public static VillagersOwner Load(VillagersOwner template, VillagersOwner.VillagerOwnerSerialized save)
        {
            VillagersOwner owner = ScriptableObject.CreateInstance<VillagersOwner>();
            owner.Copy(template);
            Folk.Prop(TownManager.Instance, "VillagerOwner", owner);
            owner.Init(save);
            owner.Deserialize(save);
            return owner;
        }

        /// <summary>
        /// The procreation pregnancy of the town's parenthood settings: a baby comes after these
        /// days, and both parents become YoungParent.
        /// </summary>
        public static void Pregnancy(int days)
        {
            ExpectBabyTrait pregnancy = World.Set(ScriptableObject.CreateInstance<ExpectBabyTrait>(), "id", "ExpectingBabyProcreate");
            World.Set(pregnancy, "permanent", true);
            ProcreateTraitEffect birth = World.Set(World.Set(new ProcreateTraitEffect(), "instant", false), "daysPeriod", days);
            World.Set(pregnancy, "refTraitEffects", new TraitEffect[] { World.Set(birth, "youngParentTrait", TownManager.Instance.TraitItems.GetItem("YoungParent")) });
            World.Set(TownManager.Instance.DatingOwner.CoupleParenthoodSettings, "expectingBabyProcreate", pregnancy);
        }

        private static TopicWeightSettings Weights() => World.Set(World.Set(new TopicWeightSettings(), "baseWeight", 1f), "weightFormula", Folk.Formula("TopicBaseWeight + TopicMatchedCondNb"));

        private static NameList Names(params string[] names) => World.Set(ScriptableObject.CreateInstance<NameList>(), "namesAndEquivalents",
            names.Select(name => new NameAndEquivalents { RomanName = name }).ToList());

        private static UnityEngine.Camera Camera()
        {
            UnityEngine.Camera camera = new GameObject("Camera").AddComponent<UnityEngine.Camera>();
            camera.targetTexture = new RenderTexture(64, 64, 0);
            return camera;
        }

        private static Topic Topic(string id)
        {
            Topic topic = World.Set(ScriptableObject.CreateInstance<Topic>(), "id", id);
            World.Set(topic, "likeOrProfiling", World.Set(new GroupOrProfiling(), "profilings", new Run.Villager.Profiling.Profiling[0]));
            World.Set(topic, "likedInterest", new TopicInterest());
            return World.Set(topic, "dislikedInterest", new TopicInterest());
        }
    }
}
