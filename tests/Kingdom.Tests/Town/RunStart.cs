using System.Reflection;
using Kingdom.Application.Demo;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Application.Option.OptionPopup;
using Kingdom.Application.Save;
using Kingdom.Run.Building;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Neighbourhood.Neighbour;
using Kingdom.Run.Road;
using Kingdom.Run.Timing;
using Kingdom.Run.TrackedData;
using Kingdom.Run.Town;
using Kingdom.Run.Tutorial;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.FilterBar;
using Kingdom.Tests.Application;
using Kingdom.Tests.Building;
using Kingdom.Tests.Villager;
using UnityEngine;
using UnityEngine.SceneManagement;
using BuildingAsset = Kingdom.Run.Building.Building;
using CastleAsset = Kingdom.Run.Building.Castle.Castle;
using VillagerAsset = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The smallest town a run starts from: the town manager's templates and the run scene's
    /// managers, as assets saved by the editor hold them (Program.Boot's defaults: empty arrays,
    /// lists and strings), with only the data the run's jobs read.
    /// </summary>
    internal static class RunStart
    {
        static readonly MethodInfo fill = typeof(Kingdom.Program).GetMethod("Fill", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>An object of T with its unset serialized fields as a saved scene or asset gives them, then the given fields.</summary>
        public static T Saved<T>(T target, params object[] fields)
        {
            fill.MakeGenericMethod(target.GetType()).Invoke(null, new object[] { target, 0 });
            for (int i = 0; i < fields.Length; i += 2)
                World.Set(target, (string)fields[i], fields[i + 1]);
            return target;
        }

        public static T Asset<T>(params object[] fields) where T : ScriptableObject => Saved(ScriptableObject.CreateInstance<T>(), fields);

        /// <summary>
        /// The target with every unset serialized reference (to an asset or object of a type that
        /// can be built) holding an empty one of its own, one asset per type: the smallest data the
        /// owners' Init reach.
        /// </summary>
        public static T Deep<T>(T target) => (T)Deep(Saved(target), target is ScriptableObject asset ? new Dictionary<Type, ScriptableObject> { { asset.GetType(), asset } } : new Dictionary<Type, ScriptableObject>(), 0);

        static object Deep(object target, Dictionary<Type, ScriptableObject> built, int depth)
        {
            for (Type t = target.GetType(); t != typeof(ScriptableObject) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type type = field.FieldType;
                    object value = field.GetValue(target);
                    bool plain = type.IsClass && type != typeof(string) && !type.IsArray && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                        && !typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
                    if (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField)) || field.IsDefined(typeof(Sirenix.Serialization.OdinSerializeAttribute))) || depth >= 10)
                        continue;
                    if (value != null)
                    {
                        if (plain && !type.IsAbstract)
                            Deep(value, built, depth + 1);
                    }
                    else if (type.IsAbstract || type.IsInterface)
                        continue;
                    else if (typeof(ScriptableObject).IsAssignableFrom(type))
                    {
                        if (!built.TryGetValue(type, out ScriptableObject asset))
                            Deep(built[type] = asset = Saved(ScriptableObject.CreateInstance(type)), built, depth + 1);
                        field.SetValue(target, asset);
                    }
                    else if (plain || (type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type)))
                        field.SetValue(target, Deep(Saved(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                            ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type)), built, depth + 1));
                }
            return target;
        }

        static VillagerAsset adult;
        static BuildingAsset market;

        /// <summary>
        /// The main menu's managers given the smallest town: the villager tests' town
        /// (Templates.Town) as the town manager's templates, two adults generated at start (each
        /// producing 5 gold a month), a castle and a market (not built), every other owner empty;
        /// the settings' version 1.0.0.0 and save settings, the sound manager's ambiance player.
        /// </summary>
        public static TownManager Town()
        {
            TownManager town = Templates.Town();
            World.Set(SettingsLinker.Instance, "applicationVersionConfig", AppWorld.Version(1, 0, 0, 0));
            World.Set(SettingsLinker.Instance, "latestSupportedVersionConfig", AppWorld.Version(1, 0, 0, 0));
            World.Set(SettingsLinker.Instance, "saveSettings", ScriptableObject.CreateInstance<SaveSettings>());
            World.Set(SoundManager.Instance, "ambiancePlayer", Add<AmbiancePlayer>("ambiancesBySceneIndexes", new Dictionary<FMODUnity.StudioEventEmitter, int[]>()));
            adult = Templates.Villager("Adult", new Vector2Int(20, 20));
            World.Set(town, "villagerOwner", Templates.OwnerTemplate(Templates.Villager("NewBorn", new Vector2Int(0, 0)), adult, adult));
            World.Set(town, "resourcesOwner", town.ResourcesOwner);
            World.Set(town, "servicesOwner", town.ServicesOwner);
            World.Set(town, "datingOwner", town.DatingOwner);
            World.Set(town, "socialRelationOwner", town.SocialRelationOwner);
            // As the inspector's button does: the encounter waits, from the smallest town to the largest.
            town.SocialRelationOwner.GetEncounterFrequencies();
            World.Set(town, "villagerNamePool", town.VillagerNamePool);
            World.Set(town, "road", Asset<DeterminedRoad>());
            CastleAsset castle = Fixture.Building<CastleAsset>("Castle", null, Deep(new CastleOwnerSlot(null)), Deep(new CastleConsortSlot(null)), Deep(new CastleRegentSlot(null)));
            market = Deep(Fixture.Building<BuildingAsset>("Market"));
            World.Set(town, "buildingOwner", Asset<BuildingOwner>("legalBuildings", new[] { Deep(castle), market }));
            World.Set(town, "portraitParent", new GameObject("Portraits").transform);
            foreach (FieldInfo field in typeof(TownManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (field.IsDefined(typeof(SerializeField)) && typeof(ScriptableObject).IsAssignableFrom(field.FieldType) && (field.GetValue(town) != null || !field.FieldType.IsAbstract))
                    field.SetValue(town, Deep(field.GetValue(town) as ScriptableObject ?? ScriptableObject.CreateInstance(field.FieldType)));
            return town;
        }

        /// <summary>
        /// The run scene's own managers and UI linkers as its load wakes them, every asset they
        /// hold empty but the neighbourhood's: the merchant comes to the market, one adult waits
        /// to be recruited. The tutorial manager (of the main menu) gets its empty assets too.
        /// </summary>
        public static void RunScene()
        {
            NeighbourhoodManager neighbourhood = Deep(Add<NeighbourhoodManager>());
            World.Set(World.Get<NeighbourTrading>(neighbourhood, "neighbourTrading").TradingSettings, "traderBuilding", market);
            NeighbourAmountGeneration recruit = World.Set(World.Set(new NeighbourAmountGeneration(), "neighbour", Asset<RecruitmentNeighbour>("villagerPattern", adult)), "amountToGenerate", 1);
            NeighboursOwner neighbours = World.Set(World.Get<NeighboursOwner>(neighbourhood, "neighbourOwner"), "neighboursVillagerItems",
                Asset<ScriptableObjectsVillagerItems>("items", new[] { adult }));
            World.Set(World.Get<NeighboursPool>(neighbours, "recruitmentPool"), "neighbourGenerationSettings",
                Asset<NeighbourGenerationSettings>("neighbours", new List<NeighbourAmountGeneration> { recruit }));
            Deep(Add<TrackedDataManager>());
            Deep(Add<DemoManager>());
            Deep(TutorialManager.Instance);
            Add<UIApplicationLinker>("optionPopup", Add<OptionPopup>("rectTransform", new GameObject("Options").AddComponent<RectTransform>()),
                "confirmationPopup", GenericUITests.Confirmation("ConfirmationPopup"));
            GameObject filterBar = new GameObject("VillagerFilterBar");
            filterBar.SetActive(false);
            World.Set(TownWorld.Linker(), "villagerFilterBar", filterBar.AddComponent<VillagerFilterBar>());
        }

        /// <summary>
        /// The main menu as Program.Boot opens it, its town manager holding the smallest town: a run can start from it,
        /// the run scene's objects waking as it loads, until <see cref="Leave"/>.
        /// </summary>
        public static SceneLoader Menu()
        {
            SceneLoader loader = Kingdom.Program.Boot();
            World.Step();
            GameObject[] menu = SceneManager.GetActiveScene().GetRootGameObjects();
            Town();
            World.Set(TimeManager.Instance, "availableSpeedsList", TownWorld.Speeds(TownWorld.FortyDays));
            // Program.Boot keeps the main menu's managers; what Town built is left in the menu scene. The run reaches it
            // after the loads, so it is kept: the portrait prefab (with its render cameras) stands for an asset, in no scene; the
            // portraits' parent and the ambiance player serve the town and sound managers, which outlive the loads.
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects().Except(menu))
                UnityEngine.Object.DontDestroyOnLoad(root);
            SceneManager.sceneLoaded += LoadRunScene;
            loader.OnRestart += () => meetingSpaces.Add(TownManager.Instance.DatingOwner?.MeetingSpace);
            return loader;
        }

        // The meeting space of each run listens to every wedding until it is destroyed.
        static readonly List<Kingdom.Run.Couple.MeetingSpace> meetingSpaces = new List<Kingdom.Run.Couple.MeetingSpace>();

        /// <summary>At the test's end, before the world is emptied: the run scene's objects no longer wake, and each run's meeting space goes.</summary>
        public static void Leave()
        {
            SceneManager.sceneLoaded -= LoadRunScene;
            meetingSpaces.Add(TownManager.Instance?.DatingOwner?.MeetingSpace);
            foreach (var meetingSpace in meetingSpaces.Where(meetingSpace => meetingSpace != null))
                UnityEngine.Object.DestroyImmediate(meetingSpace);
            meetingSpaces.Clear();
        }

        static void LoadRunScene(Scene scene, LoadSceneMode mode)
        {
            if (scene.buildIndex == 1 && mode == LoadSceneMode.Single)
                RunScene();
        }

        /// <summary>A component of the run scene, its fields set before it wakes.</summary>
        public static T Add<T>(params object[] fields) where T : Component
        {
            GameObject gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            T component = Saved(gameObject.AddComponent<T>(), fields);
            gameObject.SetActive(true);
            return component;
        }
    }
}
