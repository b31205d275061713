/*
 * Holds the text-formatting rules for one language, loaded from a JSON file through JsonUtility.
 * Init reads the whole file and deserializes it into a LanguageRules whose serialized rules field
 * carries the entries. It then adopts that list and compiles each rule's regex through the rule's
 * Init. GetRule finds a rule by id without regard to case, and TextFormatter uses it to choose
 * between two word variants.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TPLib;
using TPLib.Log;
using System;

namespace Kingdom.Application.Localisation.LanguageTextFormatting
{
    [Serializable]
    public class LanguageRules
    {
        /// <summary>
        /// The field name must match the JSON object's "rules" array for JsonUtility to fill it.
        /// </summary>
        [SerializeField] private List<LanguageTextFormattingRule> rules = new List<LanguageTextFormattingRule>();

        public LanguageRules()
        {
            rules = new List<LanguageTextFormattingRule>();
        }

        public void AddRule(LanguageTextFormattingRule newRule)
        {
            if (newRule == null)
            {
                return;
            }

            // Ids are compared case-insensitively by IsMatchingId, so a rule with a duplicate id
            // is ignored and the first one added wins.
            if (GetRule(newRule.Id) == null)
            {
                rules.Add(newRule);
            }
        }

        public void Init(string languageKey)
        {
            string fileLine;

            string textRuleFilePath = Path.Combine(UnityEngine.Application.streamingAssetsPath, LanguageManager.Constants.LanguagesFolderName, languageKey, Language.Constants.TextFormattingRulesFileName);

            if (File.Exists(textRuleFilePath))
            {
                using (StreamReader textRuleFileStream = new StreamReader(textRuleFilePath))
                {
                    fileLine = textRuleFileStream.ReadToEnd();

                    LanguageRules languageRules = null;

                    try
                    {
                        languageRules = JsonUtility.FromJson<LanguageRules>(fileLine);

                        // A missing or empty rules array leaves the current list untouched and
                        // only logs a warning.
                        if (languageRules != null && languageRules.rules?.Count > 0)
                        {
                            // regexToMatch is not serialized, so each rule has it null after
                            // deserialization; Init is called here to build it.
                            rules = languageRules.rules;

                            for (int i = 0; i < rules.Count; i++)
                            {
                                rules[i].Init();
                            }
                        }
                        else
                        {
                            TPDebug.LogWarning("Rules file for language : " + languageKey + " has an invalid format or no rules !", null);
                        }
                    }
                    catch (Exception e)
                    {
                        // Malformed JSON and a bad regex pattern thrown from a rule's Init both
                        // end here as a logged warning and are not rethrown.
                        TPDebug.LogWarning(string.Format("Rules file for language : {0} has an invalid json format ! {1}", languageKey, e), null);
                    }
                }
            }
            else
            {
                TPDebug.Log("No language rules file found for " + languageKey + " language.", null);
            }
        }

        public LanguageTextFormattingRule GetRule(string ruleId)
        {
            if (string.IsNullOrEmpty(ruleId))
            {
                return null;
            }

            // Returns the first matching rule, or null if none matches.
            return rules.Find((LanguageTextFormattingRule aRule) =>
            {
                return aRule.IsMatchingId(ruleId);
            });
        }
    }
}
