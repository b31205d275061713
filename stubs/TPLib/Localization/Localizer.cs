// Replacement for the studio's TPLib library (TPLib.Localization.Localizer): the translation table, the current language and its change notification.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace TPLib.Localization
{
    /// <summary>
    /// Reads the translation table, on first use, from the CSV file
    /// &lt;Application.streamingAssetsPath&gt;/Localization/Localization.csv: a header "Key,&lt;language&gt;,&lt;language&gt;..."
    /// then one line per key (RFC 4180 quoting, UTF-8). A key with no text in the current language takes the text of the backup
    /// language (LocalizerSettings); with none there either it comes back as the key itself.
    /// Get, TryGet and Format are also extension methods of the key ("Some_Key".Get(), see LocalizationExtensions).
    /// </summary>
    public static class Localizer
    {
        public const string TableFolderName = "Localization";
        public const string TableFileName = "Localization.csv";
        const string DefaultLanguage = "English";

        static Dictionary<string, Dictionary<string, string>> table; // language -> key -> text
        static string[] languages = Array.Empty<string>();
        static string currentLanguage;

        /// <summary>Called after the current language changed, so texts can be refreshed (the game also calls it to refresh them).</summary>
        public static Action onLocalize = () => { };

        /// <summary>The languages of the table's header, in its order.</summary>
        public static string[] knownLanguages
        {
            get
            {
                EnsureLoaded();
                return languages;
            }
        }

        /// <summary>The current language; setting a new one raises onLocalize.</summary>
        public static string language
        {
            get
            {
                EnsureLoaded();
                return currentLanguage;
            }
            set
            {
                EnsureLoaded();
                if (currentLanguage == value)
                    return;
                currentLanguage = value;
                onLocalize?.Invoke();
            }
        }

        /// <summary>The path the table is read from.</summary>
        public static string TablePath => Path.Combine(Application.streamingAssetsPath, TableFolderName, TableFileName);

        public static bool Exists(string key) => TryGet(key, out _);

        /// <summary>The text of the key in the current language, else in the backup language (LocalizerSettings).</summary>
        public static bool TryGet(string key, out string text)
        {
            EnsureLoaded();
            text = null;
            return key != null && (TryGetIn(currentLanguage, key, out text) || TryGetIn(LocalizerSettings.Instance.EffectiveBackupLanguage, key, out text));
        }

        static bool TryGetIn(string tableLanguage, string key, out string text)
        {
            text = null;
            return tableLanguage != null && table.TryGetValue(tableLanguage, out Dictionary<string, string> texts) && texts.TryGetValue(key, out text);
        }

        /// <summary>The text of the key in the current language, or the key itself when it has none.</summary>
        public static string Get(string key) => TryGet(key, out string text) ? text : key;

        /// <summary>The line's text with its parameters put in.</summary>
        public static string Get(ParameterizedLocalizationLine line) => Format(line.locaKey, line.parameters ?? Array.Empty<object>());

        /// <summary>The text of the key with the arguments put in its {0}, {1}... places.</summary>
        public static string Format(string key, params object[] args)
        {
            string text = Get(key);
            try
            {
                return string.Format(CultureInfo.InvariantCulture, text, args);
            }
            catch (FormatException)
            {
                Debug.LogWarning($"The text of localization key {key} does not match its {args.Length} argument(s): \"{text}\".");
                return text;
            }
        }

        /// <summary>Reads the table from the given CSV file (keeps the current language if the file knows it).</summary>
        public static void Load(string path)
        {
            table = new Dictionary<string, Dictionary<string, string>>();
            languages = Array.Empty<string>();
            if (File.Exists(path))
            {
                List<List<string>> rows = ReadCsv(File.ReadAllText(path, Encoding.UTF8));
                if (rows.Count > 0)
                {
                    List<string> header = rows[0];
                    languages = header.GetRange(1, Math.Max(0, header.Count - 1)).ConvertAll(name => name.Trim()).ToArray();
                    foreach (string name in languages)
                        table[name] = new Dictionary<string, string>();

                    for (int r = 1; r < rows.Count; r++)
                    {
                        List<string> row = rows[r];
                        if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
                            continue;
                        for (int c = 1; c < row.Count && c <= languages.Length; c++)
                        {
                            if (!string.IsNullOrEmpty(row[c]))
                                table[languages[c - 1]][row[0]] = row[c];
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarning($"No translation table at {path}: every text shows its key.");
            }

            if (currentLanguage == null || Array.IndexOf(languages, currentLanguage) < 0)
                currentLanguage = Array.IndexOf(languages, DefaultLanguage) >= 0 || languages.Length == 0 ? DefaultLanguage : languages[0];
        }

        static void EnsureLoaded()
        {
            if (table == null)
                Load(TablePath);
        }

        static List<List<string>> ReadCsv(string content)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < content.Length; i++)
            {
                char c = content[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < content.Length && content[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                        quoted = false;
                    else
                        field.Append(c);
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < content.Length && content[i + 1] == '\n')
                        i++;
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else if (c != '\uFEFF')
                    field.Append(c);
            }

            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>A localization key with the parameters its text takes, kept (and saved) to be shown later in the current language.</summary>
        [Serializable]
        public class ParameterizedLocalizationLine
        {
            public string locaKey;
            public string[] parameters;

            public ParameterizedLocalizationLine()
            {
            }

            public ParameterizedLocalizationLine(string locaKey, params string[] parameters)
            {
                this.locaKey = locaKey;
                this.parameters = parameters;
            }
        }
    }

    /// <summary>
    /// Localizer.Get, TryGet and Format called on the key ("Some_Key".Get()). Kept apart from Localizer because
    /// `using static TPLib.Localization.Localizer;` brings in static methods by their simple name only when they are
    /// not extensions, and the game calls them both ways.
    /// </summary>
    public static class LocalizationExtensions
    {
        public static string Get(this string key) => Localizer.Get(key);

        public static bool TryGet(this string key, out string text) => Localizer.TryGet(key, out text);

        public static string Format(this string key, params object[] args) => Localizer.Format(key, args);
    }
}
