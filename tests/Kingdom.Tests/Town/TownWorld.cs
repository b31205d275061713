using System.Reflection;
using Kingdom.Application.Generic;
using Kingdom.Application.Input;
using Kingdom.Run.Notification;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Couple.DatingPopup;
using Kingdom.Run.GameOver;
using Kingdom.Run.Timing;
using Kingdom.Run.TownEvent.EventPopup;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// Builds what the run's scene holds for the town's jobs: the UILinker with its popups, the
    /// scene loader's run events, the TimeManager with its speeds, a town with its resources.
    /// </summary>
    public static class TownWorld
    {
        /// <summary>A child of a prefab's part holding one component.</summary>
        public static T Child<T>(Component parent, string name) where T : Component
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child.AddComponent<T>();
        }

        /// <summary>The input manager with an action behind each of its references.</summary>
        public static InputActionManager Input() => Loaded<InputActionManager>(input =>
        {
            foreach (FieldInfo field in typeof(InputActionManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (field.FieldType == typeof(InputActionReference))
                    field.SetValue(input, InputActionReference.Create(new InputAction()));
            World.Set(input, "changeSpeedActions", new InputActionReference[0]);
        });

        public static UILinker Linker()
        {
            if (UILinker.Instance != null)
                return UILinker.Instance;
            UILinker linker = new GameObject("UILinker").AddComponent<UILinker>();
            GameObject popups = new GameObject("Popups");
            popups.SetActive(false);
            World.Set(linker, "eventPopup", World.Set(new GameObject("EventPopup").AddComponent<EventPopup>(), "popupCanvasGroup", linker.gameObject.AddComponent<CanvasGroup>()));
            World.Set(linker, "villagerPopup", popups.AddComponent<Kingdom.Run.Villager.VillagerPopup.VillagerPopup>());
            World.Set(linker, "defaultEventChoiceTooltip", popups.AddComponent<Kingdom.Run.TownEvent.EventTooltip.EventChoiceTooltip>());
            World.Set(linker, "restartPopup", popups.AddComponent<VictoryPopup>());
            DatingPopup dating = popups.AddComponent<DatingPopup>();
            World.Set(dating, "datingPopupMatchResult", popups.AddComponent<DatingPopupMatchResult>());
            World.Set(linker, "datingPopup", dating);
            World.Set(linker, "notificationsLinker", Notifications());
            return linker;
        }

        /// <summary>
        /// A component whose serialized fields are filled before it wakes, as when a scene loads.
        /// </summary>
        public static T Loaded<T>(Action<T> fill) where T : Component
        {
            GameObject gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            T component = gameObject.AddComponent<T>();
            fill(component);
            gameObject.SetActive(true);
            return component;
        }

        public static NotificationsLinker Notifications(params Notification[] notifications)
        {
            if (Kingdom.Application.Save.SaveManager.Instance == null)
                Inactive<Kingdom.Application.Save.SaveManager>();
            return Loaded<NotificationsLinker>(linker => World.Set(linker, "refNotifications", notifications));
        }

        /// <summary>The scene loader of a run.</summary>
        public static SceneLoader Loader()
        {
            return SceneLoader.Instance ?? Inactive<SceneLoader>();
        }

        /// <summary>A manager the scene holds, kept asleep: only its events and state are used.</summary>
        private static T Inactive<T>() where T : TPLib.TPSingleton<T>
        {
            GameObject gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            T manager = gameObject.AddComponent<T>();
            return World.Set(manager, "instance", manager);
        }

        /// <summary>What the scene loader raises once a run has loaded.</summary>
        public static void StartRun() => World.Get<Action>(Loader(), "OnRunStarted")();

        /// <summary>What the scene loader raises before a run is restarted or loaded.</summary>
        public static void Restart() => World.Get<Action>(Loader(), "OnRestart")();

        /// <summary>The town map view, shown and so focused while no popup is open.</summary>
        public static TownView View()
        {
            Loader();
            return Loaded<TownView>(view =>
            {
                World.Set(view, "viewObjects", new GameObject("TownViewObjects"));
                World.Set(view, "encounterSpawner", World.Set(view.gameObject.AddComponent<EncounterSpawner>(), "encounterSpawn", new EncounterSpawn[0]));
            });
        }

        /// <summary>Writes a save to JSON and reads it back, as the save file does.</summary>
        public static T SaveAndLoad<T>(object data)
        {
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto };
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(data, settings), settings);
        }

        public static Resource Resource(string id)
        {
            Resource resource = ScriptableObject.CreateInstance<Resource>();
            World.Set(resource, "id", id);
            return resource;
        }

        /// <summary>A town holding only its resources.</summary>
        public static TownManager Town(params Resource[] resources)
        {
            Linker();
            TownManager town = new GameObject("TownManager").AddComponent<TownManager>();
            ResourcesOwner owner = World.Set(ScriptableObject.CreateInstance<ResourcesOwner>(), "resourceReferences", resources);
            owner.Init();
            World.Set(town, "<ResourcesOwner>k__BackingField", owner);
            return town;
        }

        public static AvailableSpeedsList Speeds(params float[] hoursPerSec)
        {
            AvailableSpeedsList speeds = ScriptableObject.CreateInstance<AvailableSpeedsList>();
            World.Set(speeds, "availableSpeeds", hoursPerSec.Select(hours => World.Set(new AvailableSpeedsList.Speed(), "hoursPerSec", hours)).ToArray());
            return speeds;
        }

        /// <summary>A speed of 40 days a second, so a year passes in ten seconds.</summary>
        public const float FortyDays = 960f;

        public static TimeManager Time(int years = 1, params float[] hoursPerSec)
        {
            Linker();
            TimeManager time = new GameObject("TimeManager").AddComponent<TimeManager>();
            World.Set(time, "refGameYearsDuration", years);
            World.Set(time, "availableSpeedsList", Speeds(hoursPerSec.Length == 0 ? new[] { 24f } : hoursPerSec));
            time.Init();
            return time;
        }
    }
}
