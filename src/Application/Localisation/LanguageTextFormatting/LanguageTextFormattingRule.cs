/*
 * Describes one language rule: an id written as a tag's "variant|variant" text, the keyword whose
 * value is tested, and a regex pattern. Init compiles the pattern once, case-insensitive, and
 * IsTextMatchingRule tests a value against it. TextFormatter picks the first variant on a match
 * and the second otherwise.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Kingdom.Application.Localisation.LanguageTextFormatting
{
    [Serializable]
    public class LanguageTextFormattingRule
    {
        [SerializeField] private string id = string.Empty;
        [SerializeField] private string keyWord = string.Empty;
        [SerializeField] private string regex = string.Empty;
        /// <summary>
        /// Not serialized. It is null until Init runs, and IsTextMatchingRule needs it set.
        /// </summary>
        private Regex regexToMatch;
        
        public LanguageTextFormattingRule(string id, string keyWord, string regex)
        {
            this.id = id;
            this.keyWord = keyWord;
            this.regex = regex;
            Init();
        }
        
        public string Id { get => id; }
        public string KeyWord { get => keyWord; }
        public string Regex { get => regex; }

        public void Init()
        {
            if (regexToMatch == null)
            {
                regexToMatch = new Regex(Regex, RegexOptions.IgnoreCase);
            }
        }

        public bool IsMatchingId(string ruleId)
        {
            if(string.IsNullOrEmpty(ruleId))
            {
                return false;
            }
            
            // The comparison ignores case, so the ids "a|an" and "A|An" match.
            return ruleId.ToLower() == Id.ToLower();
        }

        public bool IsTextMatchingRule(string textToTest)
        {
            return regexToMatch.IsMatch(textToTest);
        }

        public override string ToString()
        {
            return "id: " + id + ", keyWord: " + keyWord + ", regex: " + regex;
        }
    }
}
