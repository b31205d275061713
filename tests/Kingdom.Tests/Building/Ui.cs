using System.Collections.Generic;
using Kingdom.Run.Misc;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Tests.Building
{
    /// <summary>The parts a display prefab holds, built as the prefab would wire them.</summary>
    internal static class Ui
    {
        public static TextMeshProUGUI Text(string name = "Text") => new GameObject(name).AddComponent<TextMeshProUGUI>();

        public static readonly Color Orange = new Color(1f, 0.5f, 0f, 1f);

        /// <summary>A coloured label: "Normal" style white, "Negative" red, and for production statuses Sufficient green, Pending orange, Insufficient red, NotProduced white.</summary>
        public static ColoredTextMeshProUGUI Colored(string name = "Colored")
        {
            ColoredTextMeshProUGUI colored = new GameObject(name).AddComponent<ColoredTextMeshProUGUI>();
            DataColorDictionary colors = ScriptableObject.CreateInstance<DataColorDictionary>();
            World.Set(colors, "colors", new Dictionary<string, Color> { { "Normal", Color.white }, { "Negative", Color.red },
                { "Sufficient", Color.green }, { "Pending", Orange }, { "Insufficient", Color.red }, { "NotProduced", Color.white } });
            World.Set(colored, "colorDictionary", colors);
            return World.Set(colored, "label", Text(name + "Label"));
        }

        public static TextMeshProUGUI Label(this ColoredTextMeshProUGUI colored) => World.Get<TextMeshProUGUI>(colored, "label");

        /// <summary>Loads a translation table of the given texts (English) until disposed, then the game's own again.</summary>
        public static System.IDisposable Texts(params string[] keyAndTexts)
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "display-building-texts.csv");
            var lines = new List<string> { "Key,English" };
            for (int i = 0; i < keyAndTexts.Length; i += 2)
                lines.Add(keyAndTexts[i] + "," + keyAndTexts[i + 1]);
            System.IO.File.WriteAllLines(path, lines);
            TPLib.Localization.Localizer.Load(path);
            return new Restore();
        }

        sealed class Restore : System.IDisposable
        {
            public void Dispose() => TPLib.Localization.Localizer.Load(TPLib.Localization.Localizer.TablePath);
        }

        /// <summary>Adds the display on a new object, fills its fields, and lets it start.</summary>
        public static T Display<T>(params (string field, object value)[] fields) where T : Component
        {
            T display = Kingdom.Tests.Town.TownWorld.Loaded<T>(component =>
            {
                foreach ((string field, object value) in fields)
                    World.Set(component, field, value);
            });
            World.Step();
            return display;
        }
    }
}
