/*
 * Builds a small in-memory town of Unity singletons and ScriptableObject assets for the villager
 * tests. It writes private fields by name through World.Set, which returns its target so calls can
 * nest, and writes auto-property backing fields through Prop. Clock and Kingdom must run first,
 * because Resident, House and Dating all read TownManager.Instance and the owners Kingdom installs
 * on it. Villager builds the bare object graph. Resident adds family, legacy and relations and
 * registers the villager, and Single and Child build on Resident. Owners such as resources,
 * houses, dating and aging are made the same way: a template is filled, then copied into a fresh
 * instance, which is then initialised.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Couple;
using Kingdom.Run.Couple.Affection;
using Kingdom.Run.Family;
using Kingdom.Run.Road;
using Kingdom.Run.Resource;
using Kingdom.Run.House;
using Kingdom.Application.Formula;
using Kingdom.Run.Stat;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Villager.Citizen;
using Kingdom.Run.Villager.Citizen.Need;
using Kingdom.Run.Villager.Topic;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Legacy;
using Kingdom.Run.Villager.Affinity;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Profiling;
using Kingdom.Run.Couple.DatingScene;
using UnityEngine;
using Stat = Kingdom.Run.Stat.Stat;
using Resource = Kingdom.Run.Resource.Resource;
using Citizen = Kingdom.Run.Villager.Citizen.Citizen;
using House = Kingdom.Run.House.House;
using Formula = Kingdom.Application.Formula.Formula;
using VillagerAsset = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Villager
{
    /// <summary>
    /// A small town for the villager tests: the managers the villagers' owners reach, and
    /// villagers holding only the parts a job needs (what Villager.Copy/Init would give them).
    /// </summary>
    internal static class Folk
    {
        /// <summary>
        /// Reuses the live TownManager singleton if there is one, so every helper in a test works
        /// on the same manager; otherwise it adds one to a new GameObject.
        /// </summary>
        public static TownManager Town() => TownManager.Instance ?? new GameObject("Town").AddComponent<TownManager>();

        /// <summary>
        /// The town's owners as TownManager.Init leaves them, each with the settings the couple,
        /// family and house jobs read; villagers come of age at 16, and a parent's share of the
        /// baby chance falls from age 40 and is nil from 50.
        /// </summary>
        public static TownManager Kingdom()
        {
            TownManager town = Town();
            DatingOwner dating = ScriptableObject.CreateInstance<DatingOwner>();
            // The settings object is built inline because World.Set hands back the object it wrote
            // to, here with an affection-without-dating formula of 0.3.
            World.Set(dating, "coupleAffectionSettings", World.Set(new CoupleAffectionSettings(), "affectionEarnedWithoutDating", Formula("0.3")));
            World.Set(dating, "coupleHistorySettings", World.Set(new CoupleHistorySettings(), "traitsToGiveNormalBreakUp", new[] { Trait("Heartbroken") }));
            // The later history settings are written onto the instance just installed, read back
            // through dating.CoupleHistorySettings.
            World.Set(dating.CoupleHistorySettings, "coupleEventReferenceFormula", Formula("0.5"));
            World.Set(dating.CoupleHistorySettings, "traitsToGiveDeathBreakUp", new[] { Trait("Widowed") });
            World.Set(dating.CoupleHistorySettings, "coupleEventDelay", 90);
            World.Set(dating.CoupleHistorySettings, "criticalSuccessMinimumValue", 0.95f);
            CoupleParenthoodSettings parenthood = new CoupleParenthoodSettings();
            // Sets the parenthood numbers by field name from boxed values: 30 days between baby
            // attempts, the age window 40 to 50, and 0.5 for both multipliers.
            foreach ((string name, object value) in new (string, object)[] { ("tryToExpectABabyTime", 30), ("minAgeMalus", 40), ("maxAgeMalus", 50), ("minAgeMalusMultiplier", 0.5f), ("noAgeMalusMultiplier", 0.5f) })
                World.Set(parenthood, name, value);
            World.Set(parenthood, "expectingBaby", Trait("ExpectingBaby"));
            World.Set(parenthood, "expectingBabyProcreate", World.Set(ScriptableObject.CreateInstance<ExpectBabyTrait>(), "id", "ExpectingBabyProcreate"));
            World.Set(parenthood, "expectingBabyAdopt", World.Set(ScriptableObject.CreateInstance<ExpectBabyTrait>(), "id", "ExpectingBabyAdopt"));
            World.Set(parenthood, "cantHaveBabiesTraits", new[] { Trait("Sterile") });
            // A constant formula of "0" for the baby probability.
            World.Set(parenthood, "babyProbabilityFormula", Formula("0"));
            World.Set(dating, "coupleParenthoodSettings", parenthood);
            // Only a bare DatingSpace here; Dating() builds a fully wired one when a test needs
            // meeting and dating slots.
            Prop(dating, "DatingSpace", ScriptableObject.CreateInstance<DatingSpace>());
            Prop(town, "DatingOwner", dating);
            Prop(town, "VillagerOwner", World.Set(ScriptableObject.CreateInstance<VillagersOwner>(), "titleHereditySettings", ScriptableObject.CreateInstance<TitleHereditySettings>()));
            Prop(town, "BuildingOwner", ScriptableObject.CreateInstance<BuildingOwner>());
            Prop(town, "Road", ScriptableObject.CreateInstance<DeterminedRoad>());
            SocialRelationOwner relations = ScriptableObject.CreateInstance<SocialRelationOwner>();
            // Four matrimony relation levels, listed in the same order as the four thresholds set
            // just below.
            List<RelationTrait> levels = new[] { "Loveless", "Infatuated", "InLove", "MadlyInLove" }.Select(id => World.Set(ScriptableObject.CreateInstance<RelationTrait>(), "id", id)).ToList();
            SocialRelationCategory matrimony = World.Set(World.Set(new SocialRelationCategory(), "category", SocialRelationOwner.EnumCategory.Matrimony), "trait", levels);
            World.Set(relations, "socialRelationCategory", new List<SocialRelationCategory> { matrimony });
            World.Set(relations, "matrimonyThreshold", new List<float> { 0.25f, 0.5f, 0.75f, 1f });
            Prop(town, "SocialRelationOwner", relations);
            // Installs Homeless as the town's only trait item; homelessTrait then points at that
            // same instance, so the list and the field agree.
            TraitItems(town, Trait("Homeless"));
            World.Set(town.TraitItems, "homelessTrait", town.TraitItems.Items[0]);
            return town;
        }

        /// <summary>A villager of the town, single in a family of its own, as Villager.Init leaves it.</summary>
        public static VillagerAsset Resident(string id, int age = 30, bool female = true)
        {
            // Starts from the bare villager and adds only what Init would add on top of it.
            VillagerAsset villager = Villager(id, age, female);
            // The first name is the id, so Identity.FirstName reads back "Ann", "Bob" and so on in
            // the tests.
            villager.Identity.Names = World.Set(new Names { Identity = villager.Identity }, "firstName", id);
            villager.Family = new Family(villager);
            Prop(villager, "Legacy", new Legacy(villager));
            villager.SocialRelations = new SocialRelations();
            villager.SocialRelations.Init(villager);
            // Registration needs Kingdom() to have run, since VillagerOwner is null on a fresh
            // TownManager; the villager goes into both the living list and the history list.
            TownManager.Instance.VillagerOwner.LivingVillagers.Add(villager);
            TownManager.Instance.VillagerOwner.VillagersHistory.Add(villager);
            return villager;
        }

        /// <summary>The clock and the scene loader every timed owner subscribes to.</summary>
        public static TimeManager Clock(int year = 1001)
        {
            // Creates the scene loader only once; repeated Clock calls in a test reuse it and the
            // existing TimeManager.
            if (SceneLoader.Instance == null)
                new GameObject("SceneLoader").AddComponent<SceneLoader>();
            TimeManager clock = TimeManager.Instance ?? new GameObject("Time").AddComponent<TimeManager>();
            // The date is 1 January of the given year, so the default gives 1 January 1001.
            return SetDate(clock, new DateTime(year, 1, 1));
        }

        /// <summary>
        /// CurrentDate has no public setter, so its backing field is written directly; the clock is
        /// returned for chaining.
        /// </summary>
        public static TimeManager SetDate(TimeManager clock, DateTime date) => World.Set(clock, "<CurrentDate>k__BackingField", date);

        /// <summary>Raises an event of the game as its owner would.</summary>
        public static void Raise(object owner, string eventName, params object[] args) => World.Get<Delegate>(owner, eventName).DynamicInvoke(args);

        /// <summary>Sets an auto-property with a private setter.</summary>
        public static T Prop<T>(T target, string name, object value) => World.Set(target, $"<{name}>k__BackingField", value);

        /// <summary>
        /// Links villager, identity, physical identity and aging in both directions, so code
        /// starting from any of them can reach the others.
        /// </summary>
        public static VillagerAsset Villager(string id, int age = 30, bool female = true)
        {
            VillagerAsset villager = ScriptableObject.CreateInstance<VillagerAsset>();
            Identity identity = ScriptableObject.CreateInstance<Identity>();
            PhysicalIdentity physical = ScriptableObject.CreateInstance<PhysicalIdentity>();
            PhysicalAging aging = new PhysicalAging { Age = age, PhysicalIdentity = physical };
            Prop(identity, "Id", id);
            identity.Villager = villager;
            physical.Identity = identity;
            Prop(physical, "Female", female);
            Prop(physical, "PhysicalAging", aging);
            Prop(identity, "PhysicalIdentity", physical);
            // Each villager gets a portrait renderer on its own GameObject named by the id, with
            // no age-step parents.
            Prop(identity, "Portrait", World.Set(new GameObject(id).AddComponent<VillagerPortraitRenderer>(), "ageStepParents", new AgeStepParent[0]));
            Prop(villager, "Identity", identity);
            TraitsOwner traits = ScriptableObject.CreateInstance<TraitsOwner>();
            // The traits owner is copied from an empty template before use, the same
            // template-then-copy step the house, resource and dating owners go through here.
            traits.Copy(ScriptableObject.CreateInstance<TraitsOwner>());
            traits.Villager = villager;
            Prop(villager, "TraitsOwner", traits);
            Prop(villager, "TopicsOwner", ScriptableObject.CreateInstance<TopicsOwner>());
            Prop(villager, "ClassesOwner", ScriptableObject.CreateInstance<DeterminedClassOwner>());
            Prop(villager, "PassiveBonus", new VillagerPassiveBonus());
            // Prop returns the Citizen it wrote to, so the citizen is stored already holding its
            // NeedOwner.
            Prop(villager, "Citizen", Prop(ScriptableObject.CreateInstance<Citizen>(), "NeedOwner", new NeedOwner()));
            StatsOwner stats = ScriptableObject.CreateInstance<StatsOwner>();
            // The stat assets and their ids are kept in the same order, Charisma then Morale.
            World.Set(stats, "stats", new[] { Stat("Charisma"), Stat("Morale") });
            World.Set(stats, "statIds", new[] { "Charisma", "Morale" });
            stats.Villager = villager;
            Prop(villager, "StatsOwner", stats);
            return villager;
        }

        /// <summary>A formula as the inspector holds it, parsed as its owner's Init does.</summary>
        public static Formula Formula(string text)
        {
            // The formula manager is created once; Init on each formula runs after it exists.
            if (!FormulaManager.Exist())
                new GameObject("Formulas").AddComponent<FormulaManager>();
            // The text goes into the private field the inspector would fill, and Init then parses
            // it, so the returned formula is ready to evaluate.
            Formula formula = World.Set(new Formula(), "formula", text);
            formula.Init();
            return formula;
        }

        /// <summary>A house built from a template whose child slots are locked or not.</summary>
        public static House House(params bool[] lockedChildSlots)
        {
            // The template has no occupants: owner and partner slots are empty, and there is one
            // child slot per flag. For example, House(true, false) gives two child slots, the
            // first locked, and House() gives none.
            House template = ScriptableObject.CreateInstance<House>();
            World.Set(template, "ownerSlot", new HouseSlot(null));
            World.Set(template, "partnerSlot", new HouseSlot(null));
            World.Set(template, "childSlots", lockedChildSlots.Select(locked => World.Set(new HouseSlot(null), "isLocked", locked)).ToArray());
            House house = ScriptableObject.CreateInstance<House>();
            // Copied and initialised like a runtime house, then added to the road's houses, so
            // each call raises the count of built houses by one.
            house.Copy(template);
            house.Init();
            TownManager.Instance.Road.Houses.Add(house);
            return house;
        }

        /// <summary>A resident born to these parents, as VillagersOwner.CreateNewChild welcomes a newborn.</summary>
        public static VillagerAsset Child(string id, int age, VillagerAsset mother, VillagerAsset father)
        {
            // Resident is called with no sex argument, so every child made here takes its default
            // (female).
            VillagerAsset child = Resident(id, age);
            child.BeWelcomedBy(mother, father, false);
            // Both parents' children lists are filled here as well; LegacyTests reads them to
            // order heirs.
            mother.Legacy.Relative.Children.Add(child);
            father.Legacy.Relative.Children.Add(child);
            return child;
        }

        /// <summary>The town's resources, copied and initialised from these templates as TownManager.Init does.</summary>
        public static ResourcesOwner Resources(TownManager town, params string[] ids)
        {
            // Readies the subcategories of the production type enum before the resources are
            // initialised.
            EnumSubCategoryExtension.InitEnumSubcategories(typeof(ResourceProduction.ResourceProductionType));
            // Every template starts at 0, so a test funds a resource explicitly with
            // IncreaseResource.
            Resource[] templates = ids.Select(id => World.Set(World.Set(ScriptableObject.CreateInstance<Resource>(), "id", id), "startValue", 0)).ToArray();
            // Prop returns the town, whose ResourcesOwner is read back to get the new owner; any
            // earlier owner on the town is replaced.
            ResourcesOwner owner = Prop(town, "ResourcesOwner", ScriptableObject.CreateInstance<ResourcesOwner>()).ResourcesOwner;
            owner.Copy(World.Set(ScriptableObject.CreateInstance<ResourcesOwner>(), "resourceReferences", templates));
            owner.Init();
            return owner;
        }

        /// <summary>
        /// The affinity settings as the inspector's defaults give them, morale being the stat bonus
        /// and charisma the charisma bonus.
        /// </summary>
        public static AffinitySettings Affinity(TownManager town)
        {
            // The charisma bonus reads a stat with id Charisma and the affinity stat bonus one
            // with id Morale. These are new assets that share their ids with a villager's stats.
            World.Set(town.DatingOwner, "charismaBonusSettings", World.Set(new CharismaBonusSettings(), "stat", Stat("Charisma")));
            return World.Set(town.DatingOwner, "affinitySettings", World.Set(new AffinitySettings(), "statBonus", Stat("Morale"))).AffinitySettings;
        }

        /// <summary>
        /// A resident peasant with a sexual orientation and topics (id, liked), holding what
        /// Villager.Copy gives for affinity (its own affinities owner).
        /// </summary>
        public static VillagerAsset Single(string id, int age, bool female, PhysicalIdentity.Sex orientation, params (string id, bool liked)[] topics)
        {
            // The villager is already registered by Resident before orientation, class and topics
            // are added.
            VillagerAsset villager = Resident(id, age, female);
            Prop(villager.Identity, "SexualOrientation", orientation);
            Prop(villager, "AffinitiesOwner", new AffinitiesOwner());
            Prop(villager.ClassesOwner, "CurrentClass", World.Set(ScriptableObject.CreateInstance<Class>(), "id", "Peasant"));
            // The topics owner is linked back to the villager before any topic is added to it.
            villager.TopicsOwner.Villager = villager;
            foreach ((string topicId, bool liked) in topics)
            {
                Topic topic = World.Set(ScriptableObject.CreateInstance<Topic>(), "id", topicId);
                // Each topic is initialised as liked or disliked before it is added.
                topic.Init(liked);
                villager.TopicsOwner.AddTopic(topic);
            }
            return villager;
        }

        /// <summary>A runtime dating owner built from its template as TownManager.Init does, then loaded from a save; the meeting space searches women, men or both.</summary>
        public static DatingOwner Dating(DatingOwner.DatingOwnerSerialized save = null)
        {
            // The couple settings installed by Kingdom are shared with the template by reference,
            // not rebuilt, so Kingdom() must have run first.
            DatingOwner settings = TownManager.Instance.DatingOwner;
            DatingOwner template = ScriptableObject.CreateInstance<DatingOwner>();
            World.Set(template, "coupleAffectionSettings", settings.CoupleAffectionSettings);
            World.Set(template, "coupleHistorySettings", settings.CoupleHistorySettings);
            World.Set(template, "coupleParenthoodSettings", settings.CoupleParenthoodSettings);
            // Two dating locations, Park and Lake, are shared by the location list and the
            // location pool.
            DatingLocationItems locations = World.Set(ScriptableObject.CreateInstance<DatingLocationItems>(), "items",
                new[] { "Park", "Lake" }.Select(id => World.Set(ScriptableObject.CreateInstance<DatingLocation>(), "id", id)).ToArray());
            DatingSpace space = World.Set(ScriptableObject.CreateInstance<DatingSpace>(), "leftDatingSlot", new DatingSlot());
            World.Set(space, "rightDatingSlot", new DatingSlot());
            World.Set(space, "datingLocationItems", locations);
            World.Set(space, "datingLocationPool", World.Set(ScriptableObject.CreateInstance<DatingLocationPool>(), "locationItems", locations));
            World.Set(space, "refDatingScenesPlayer", ScriptableObject.CreateInstance<DatingScenesPlayer>());
            World.Set(template, "datingSpace", space);
            MeetingSpace meeting = World.Set(ScriptableObject.CreateInstance<MeetingSpace>(), "availablePickupLinesLocaKey", new[] { "Hi", "Hey", "Yo" });
            // Dismissing a profile is priced by the formula "1". The cost has no resource until a
            // test sets one, as MeetingTests does with gold.
            World.Set(meeting, "resourceDatingNopeCost", World.Set(new ResourceDatingNopeCost(null, 0, false), "costFormula", Formula("1")));
            // The search may target women, men or both. Each of these has a profile: women match a
            // SexProfiling with isFemale set, men match a default SexProfiling, and both match a
            // GroupOrProfiling.
            World.Set(meeting, "availableSexes", new[] { PhysicalIdentity.Sex.Female, PhysicalIdentity.Sex.Male, PhysicalIdentity.Sex.Both });
            World.Set(meeting, "sexProfiles", new Dictionary<PhysicalIdentity.Sex, Run.Villager.Profiling.Profiling>
            {
                { PhysicalIdentity.Sex.Female, World.Set(new SexProfiling(), "isFemale", true) },
                { PhysicalIdentity.Sex.Male, new SexProfiling() },
                { PhysicalIdentity.Sex.Both, new GroupOrProfiling() },
            });
            World.Set(template, "meetingSpace", meeting);

            // Order matters here: the template is copied, the copy is set on the town as its
            // DatingOwner, and only then is it initialised. A save is deserialized after Init, and
            // only when one is given.
            DatingOwner owner = ScriptableObject.CreateInstance<DatingOwner>();
            owner.Copy(template);
            Prop(TownManager.Instance, "DatingOwner", owner);
            owner.Init(save);
            if (save != null)
                owner.Deserialize(save);
            return owner;
        }

        /// <summary>A villager's own resources (or any owner's), copied and initialised from these templates.</summary>
        public static ResourcesOwner Stock(params string[] ids)
        {
            // Like Resources, but the owner is not attached to the town and the enum subcategories
            // are not initialised, so it suits a villager's own stock such as the Nope resource.
            Resource[] templates = ids.Select(id => World.Set(World.Set(ScriptableObject.CreateInstance<Resource>(), "id", id), "startValue", 0)).ToArray();
            ResourcesOwner owner = ScriptableObject.CreateInstance<ResourcesOwner>();
            owner.Copy(World.Set(ScriptableObject.CreateInstance<ResourcesOwner>(), "resourceReferences", templates));
            owner.Init();
            return owner;
        }

        /// <summary>
        /// Stats are integer stats identified only by id.
        /// </summary>
        public static Stat Stat(string id) => World.Set(ScriptableObject.CreateInstance<IntStat>(), "id", id);

        /// <summary>A trait asset; days 0 makes it permanent.</summary>
        public static Trait Trait(string id, int days = 0, Trait.EnumCategory category = Run.Villager.Trait.Trait.EnumCategory.Life, params Trait[] incompatibilities)
        {
            Trait trait = ScriptableObject.CreateInstance<Trait>();
            World.Set(trait, "id", id);
            World.Set(trait, "category", category);
            // Permanence is derived from the days: Trait("Sterile") is permanent, and Trait("Ill",
            // 5) lasts five days counted in days.
            World.Set(trait, "permanent", days == 0);
            World.Set(trait, "daysDuration", days);
            World.Set(trait, "typeDuration", Run.Villager.Trait.Trait.EnumDurationType.Day);
            return World.Set(trait, "traitIncompatibilities", incompatibilities);
        }

        public static ScriptableObjectsTraitItems TraitItems(TownManager town, params Trait[] traits)
        {
            // Replaces the town's trait items with exactly these traits.
            ScriptableObjectsTraitItems items = World.Set(ScriptableObject.CreateInstance<ScriptableObjectsTraitItems>(), "items", traits);
            World.Set(town, "traitItems", items);
            return items;
        }

        /// <summary>
        /// Each step spans one year starting at its age; for example, Step(Adult, 16) has the range
        /// (16, 17).
        /// </summary>
        public static AgeStep Step(AgeStepId id, int age) => World.Set(World.Set(new AgeStep(), "id", id), "ageRange", new Vector2Int(age, age + 1));

        /// <summary>Ages the villager as PhysicalIdentity.Init does, from a template starting at this age.</summary>
        public static PhysicalAging Age(VillagerAsset villager, int age, PhysicalAging.PhysicalAgingSerialized save = null)
        {
            // The template's age range is (age, age), so the villager starts at exactly that age.
            // The steps begin at 0, 6, 13, 16 and 60.
            PhysicalAging template = World.Set(new PhysicalAging(), "ageRange", new Vector2Int(age, age));
            World.Set(template, "ageSteps", new[] { Step(AgeStepId.Baby, 0), Step(AgeStepId.Child, 6), Step(AgeStepId.Teen, 13), Step(AgeStepId.Adult, 16), Step(AgeStepId.Senior, 60) });
            PhysicalAging aging = villager.Identity.PhysicalIdentity.PhysicalAging;
            // The villager's existing aging object is overwritten in place rather than replaced,
            // so references held by its physical identity stay valid.
            aging.Copy(template);
            aging.Init(save);
            if (save != null)
                aging.Deserialize(save);
            return aging;
        }
    }
}
