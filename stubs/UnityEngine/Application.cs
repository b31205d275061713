// Stand-in for the Unity engine (UnityEngine.Application, SystemLanguage): folders on this machine, product data, system language, Quit.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public static class Application
    {
        /// <summary>
        /// Fixed here; in Unity the product name comes from the project's player settings.
        /// </summary>
        public static string productName => "Kingdom";

        public static string version =>
            Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion?.Split('+')[0] ?? "1.0";

        public static bool isEditor => false;

        /// <summary>The user's interface language, from the system culture.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.TwoLetterISOLanguageName == "iv")
                    return SystemLanguage.English;
                if (culture.TwoLetterISOLanguageName == "zh")
                    return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                string englishName = culture.IsNeutralCulture || culture.Parent == null ? culture.EnglishName : culture.Parent.EnglishName;
                if (culture.TwoLetterISOLanguageName == "nb" || culture.TwoLetterISOLanguageName == "nn") return SystemLanguage.Norwegian;
                return Enum.TryParse(englishName.Split(' ')[0], out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The player's data folder, beside the program.</summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, productName + "_Data");

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        /// <summary>Per-user folder for saves and settings (created on first use).</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string consoleLogPath => Path.Combine(persistentDataPath, "Player.log");

        /// <summary>No browser here: the address is logged.</summary>
        public static void OpenURL(string url) => Debug.Log($"OpenURL: {url}");

        /// <summary>
        /// Unity quits only once the current frame ends, so code after Quit still runs there; here
        /// each live behaviour listed by EngineLoop gets OnApplicationQuit and then the process
        /// ends at once with exit code 0.
        /// </summary>
        public static void Quit()
        {
            foreach (Behaviour b in EngineLoop.Behaviours)
                if (!b.isDestroyed) MessageDispatcher.Send(b, "OnApplicationQuit");
            Environment.Exit(0);
        }
    }
}
