/*
 * Holds one name in roman form plus its equivalents per language. It resolves which form to show
 * for a given language and remembers that choice for later language changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity
{
    [Serializable]
    public class NameAndEquivalents
    {
        [SerializeField]
        string romanName;

        public string RomanName
        {
            get => romanName;
            set => romanName = value;
        }

        public List<NameList.LanguageAndName> EquivalentNames
        {
            get => equivalentNames;
            set => equivalentNames = value;
        }

        /// <summary>
        /// BakeName sets this and CurrentLanguageUsed, and Names.OnLocalize reads both to decide
        /// whether a language change needs a rebake.
        /// </summary>
        public bool UsingAnEquivalentName { get; set; }

        public string CurrentLanguageUsed { get; set; }

        /// <summary>
        /// Linear scan that is true when any equivalent carries exactly this language id.
        /// </summary>
        public bool HasAnEquivalentNameForLanguage(string language)
        {
            foreach (var nameAndLanguage in EquivalentNames)
            {
                if (nameAndLanguage.Language == language)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the same answer as HasAnEquivalentNameForLanguage.
        /// </summary>
        public bool ShouldLocalizeName(string language)
        {
            foreach (var nameAndLanguage in EquivalentNames)
            {
                if (nameAndLanguage.Language == language)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Records the language, then returns the first equivalent for it, or RomanName when there
        /// is none. For example, a name with one equivalent for a single language yields RomanName
        /// for every other language and clears UsingAnEquivalentName.
        /// </summary>
        public string BakeName(string language)
        {
            CurrentLanguageUsed = language;
            var equivalentNameFound = EquivalentNames.Find(x => x.Language == language);
            if (equivalentNameFound != null)
            {
                UsingAnEquivalentName = true;
                return equivalentNameFound.EquivalentName;
            }

            UsingAnEquivalentName = false;
            return RomanName;
        }


        [SerializeField]
        List<NameList.LanguageAndName> equivalentNames = new();
    }
}
