/*
 * Static cache of Language objects keyed by language key. The first GetLanguage call with
 * checkInitialized true creates and initializes a Language for every entry in
 * Localizer.knownLanguages, then looks up the requested key. AddLanguage calls GetLanguage with
 * the check off; otherwise, while initialized is still false, it would re-enter that loop and
 * recurse without end.
 */
using System.Collections.Generic;
using Kingdom.Application.Localisation.LanguageTextFormatting;
using TPLib.Localization;

namespace Kingdom.Application.Localisation.LanguageTextFormatting
{
    public static class LanguageManager
    {
        public class Constants
        {
            public const string LanguagesFolderName = "Localization";
        }

        private static bool initialized = false;
        private static Dictionary<string, Language> dicoLanguages = new Dictionary<string, Language>();

        public static void AddLanguage(string textKey)
        {
            //Check if language exist and is initialized or not
            Language theLanguage = GetLanguage(textKey, false);

            if (theLanguage == null)
            {
                theLanguage = new Language(textKey);
                theLanguage.Init();

                // Nothing here removes entries, so each language's files are read once per run.
                dicoLanguages[textKey] = theLanguage;
            }
        }

        public static Language GetLanguage(string textKey, bool checkInitialized = true)
        {
            // If knownLanguages is empty, initialized stays false and this block is tried again on
            // each call.
            if (checkInitialized && !initialized && Localizer.knownLanguages.Length > 0)
            {
                for (int i = 0; i < Localizer.knownLanguages.Length; i++)
                {
                    AddLanguage(Localizer.knownLanguages[i]);
                }

                initialized = true;
            }

            if (dicoLanguages.ContainsKey(textKey))
            {
                return dicoLanguages[textKey];
            }

            // An unknown key yields null; no Language is created for it here.
            return null;
        }
    }
}
