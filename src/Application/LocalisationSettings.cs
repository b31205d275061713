/*
 * Asset holding two string-to-string tables. One maps a language key to its display name; the
 * other maps a key to a Steam language name. Lookups return null for an unknown key instead of
 * throwing. The key getters return a new array on each call, so changing that array leaves the
 * tables untouched.
 */
using Sirenix.OdinInspector;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Application
{
    [CreateAssetMenu(fileName = "Localisation Settings 01", menuName = "Kingdom/Localisation/New LocalisationSettings")]
    public class LocalisationSettings : SerializedScriptableObject
    {
        [SerializeField]
        private Dictionary<string, string> languageNames;

        [SerializeField]
        private Dictionary<string, string> steamLanguageConverter;

        public string GetLanguageName(string key)
        {
            if (languageNames.ContainsKey(key))
            {
                return languageNames[key];
            }

            return null;
        }

        public string[] GetLanguageKeys()
        {
            return languageNames.Keys.ToArray();
        }

        public string GetSteamLanguageName(string key)
        {
            if (steamLanguageConverter.ContainsKey(key))
            {
                return steamLanguageConverter[key];
            }

            return null;
        }

        public string[] GetSteamLanguageKeys()
        {
            return steamLanguageConverter.Keys.ToArray();
        }
    }
}
