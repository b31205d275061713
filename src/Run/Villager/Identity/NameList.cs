/*
 * Asset listing names together with their equivalents per language. LanguageAndName pairs a
 * language id with the name used in that language.
 */
using System;
using System.Collections.Generic;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity
{
    [CreateAssetMenu(fileName = "Name List 00", menuName = "Kingdom/Villager/NameList")]
    public class NameList : Sirenix.OdinInspector.SerializedScriptableObject
    {
        [Serializable]
        public class LanguageAndName
        {
            [SerializeField]
            string language;

            public string Language
            {
                get => language;
                set => language = value;
            }

            [SerializeField]
            string equivalentName;

            public string EquivalentName
            {
                get => equivalentName;
                set => equivalentName = value;
            }

            /// <summary>
            /// Returns the ids known to the localization system, whatever this entry holds.
            /// </summary>
            public IEnumerable<string> GetLanguageIds()
            {
                return LocalizationUtils.GetLanguageIds();
            }
        }

        public List<NameAndEquivalents> NamesAndEquivalents => namesAndEquivalents;

        [SerializeField]
        List<NameAndEquivalents> namesAndEquivalents = new();
    }
}
