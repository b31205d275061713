using Kingdom.Application;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Save;
using UnityEngine;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The application's managers and settings assets, built in code as the main menu scene holds them.
    /// </summary>
    internal static class AppWorld
    {
        /// <summary>An asset whose serialized fields are given as name/value pairs.</summary>
        public static T Asset<T>(params object[] fields) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            for (int i = 0; i < fields.Length; i += 2)
                World.Set(asset, (string)fields[i], fields[i + 1]);
            return asset;
        }

        /// <summary>A component added to a new game object; its fields are set before it wakes.</summary>
        public static T Add<T>(params object[] fields) where T : Component
        {
            GameObject gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            T component = gameObject.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2)
                World.Set(component, (string)fields[i], fields[i + 1]);
            gameObject.SetActive(true);
            return component;
        }

        public static FormulaManager Formulas(params string[] validIds) => Add<FormulaManager>("validIds", validIds);

        public static ApplicationVersionConfig Version(int release, int major, int minor, int fix)
            => Asset<ApplicationVersionConfig>("releaseVersion", release, "majorVersion", major, "minorVersion", minor, "fixVersion", fix);

        /// <summary>The settings linker with its save settings and the run settings items.</summary>
        public static SettingsLinker Settings(RunAllSettingsItems runItems = null, params object[] fields)
        {
            SettingsLinker linker = Add<SettingsLinker>(fields);
            World.Set(linker, "saveSettings", Asset<SaveSettings>());
            World.Set(linker, "runAllSettingsItems", runItems);
            return linker;
        }
    }
}
