using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Framework.Steam;
using Kingdom.Application;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Application.Input;
using Kingdom.Application.MetaUnlock;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Save;
using Kingdom.Run.Achievements;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Tutorial;
using TPLib;
using TPLib.Debugging;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Kingdom
{
    /// <summary>
    /// Starts the game as the Unity player does: opens the first scene (build index 0, the main menu),
    /// whose managers are built here in code since there are no scene files, then runs the frame loop
    /// at 60 frames a second. Each line typed on the standard input is run by the developer console;
    /// "quit", or the end of the input, quits the game.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The serialized asset references that the start-up code uses without a null check. With no asset files, each
        /// of these gets a plain, empty asset; every other reference stays unset.
        /// </summary>
        static readonly HashSet<string> startUpAssets = new HashSet<string>
        {
            "ApplicationVersionLinker.applicationVersionConfig", "MetaUnlockManager.metaUnlock", "RunSettingsManager.refRunSettings", "TownManager.traitItems",
            "TutorialManager.refTutorialSettings", "SettingsLinker.optionSettings", "SettingsLinker.buildingGlobalSettings", "SettingsLinker.topicGlobalSettings",
            "SettingsLinker.adultWorkItems", "SettingsLinker.allWorkItems", "SettingsLinker.runAllSettingsItems", "SettingsLinker.traitsSettings",
            "SettingsLinker.traitSourceItems", "TopicGlobalSettings.allTopicItems", "TraitsSettings.aspirationTraitsSettings",
            "RunAllSettingsItems.difficultySettingsItems", "RunAllSettingsItems.difficultyModifierSettingsItems", "RunAllSettingsItems.presetSettingsItems",
            "RunAllSettingsItems.runDurationSettingsItems", "RunAllSettingsItems.systemSettingsItems",
        };

        public static void Main()
        {
            Boot().OnMainMenuLoaded += isLoaded => { if (isLoaded) Debug.Log("Main menu loaded: type a console command (Help lists them), or quit."); };
            ConcurrentQueue<string> typedLines = new ConcurrentQueue<string>();
            new Thread(() => { for (string line; (line = Console.ReadLine()) != null;) typedLines.Enqueue(line); typedLines.Enqueue("quit"); }) { IsBackground = true }.Start();

            while (true)
            {
                EngineLoop.Step(1f / 60f);
                while (typedLines.TryDequeue(out string line))
                {
                    if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                        TPSingleton<SceneLoader>.Instance.QuitApplication();
                    else
                        TPSingleton<DebugManager>.Instance.ExecuteCommand(line);
                }
                Thread.Sleep(1000 / 60);
            }
        }

        /// <summary>
        /// Builds the main menu scene's managers, each woken once its serialized fields are set, in the
        /// order their Awake reaches one another, and kept across scene loads, since every scene uses
        /// them (the console, the settings); the first frame then sends their Start.
        /// </summary>
        public static SceneLoader Boot()
        {
            Add<SteamManager>();
            Add<DebugManager>();
            Add<SaveManager>();
            // The TimeManager's Awake listens to the InputActionManager's speed shortcuts.
            Add<InputActionManager>();
            // Reached from SceneLoader.Awake and SaveManager.Start: the run serializer listens to the TimeManager, the settings'
            // formulas parse with the FormulaManager, the traits settings read the TownManager's trait items, and an option
            // save loads into the SoundManager and the TutorialManager's settings.
            Add<FormulaManager>();
            Add<TimeManager>();
            Add<TownManager>();
            Add<SoundManager>();
            TutorialManager tutorialManager = Add<TutorialManager>();
            // One tutorial settings asset, which the settings linker initialises and the tutorial manager reads.
            Add<SettingsLinker>(linker => Set(linker, "tutorialSettings", tutorialManager.TutorialSettings));
            Add<AchievementManager>();
            Add<MetaUnlockManager>();
            Add<RunSettingsManager>();
            SceneLoader sceneLoader = Add<SceneLoader>(loader => Set(loader, "applicationVersionWriter", Add<ApplicationVersionLinker>()));
            Add<InputMapManager>(manager =>
            {
                // The action map names are the names of InputMapManager.Maps.
                InputActionAsset actions = ScriptableObject.CreateInstance<InputActionAsset>();
                foreach (string map in Enum.GetNames(typeof(InputMapManager.Maps)))
                    if (map != nameof(InputMapManager.Maps.None))
                        actions.AddActionMap(map);
                PlayerInput playerInput = manager.gameObject.AddComponent<PlayerInput>();
                playerInput.actions = actions;
                Set(manager, "playerInput", playerInput);
            });
            return sceneLoader;
        }

        static T Add<T>(Action<T> setUp = null) where T : MonoBehaviour
        {
            GameObject gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            T component = Fill(gameObject.AddComponent<T>(), 0);
            setUp?.Invoke(component);
            gameObject.SetActive(true);
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            return component;
        }

        static void Set(object target, string name, object value) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// Gives the unset serialized fields the values a loaded scene gives them: empty strings, arrays and lists, new
        /// serializable objects (to Unity's depth of 10), input actions behind their references, and the start-up assets.
        /// </summary>
        static T Fill<T>(T target, int depth)
        {
            for (Type type = target.GetType(); type != typeof(MonoBehaviour) && type != typeof(ScriptableObject) && type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(target) == null && !field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        field.SetValue(target, Plain(field.FieldType, startUpAssets.Contains(type.Name + "." + field.Name), depth));
            return target;
        }

        static object Plain(Type type, bool isStartUpAsset, int depth) =>
            type == typeof(string) ? string.Empty
            : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0)
            : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type)
            : type == typeof(InputActionReference) ? InputActionReference.Create(new InputAction())
            : isStartUpAsset ? Fill(ScriptableObject.CreateInstance(type), 0)
            : depth < 10 && type.IsSerializable && type.IsClass && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null
                ? Fill(Activator.CreateInstance(type), depth + 1) : null;
    }
}
