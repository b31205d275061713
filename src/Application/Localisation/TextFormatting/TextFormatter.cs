/*
 * Replaces bracketed tags in a localized string with values drawn from text actors. Format splits
 * the text so that each [..] tag is its own piece, resolves tags of the form [actor.keyword]
 * through the asset's configured actors and keywords, and joins the pieces back together. The
 * keyword part can be a plain keyword, written in bold, or a "male|female|neutral" choice made by
 * the actor's gender. It can also be a "variant|variant" choice made by a language rule's regex,
 * or, for a comma-separated actor list, a gendered plural. Failures are written into the output as
 * red error text rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Kingdom.Application.Localisation.LanguageTextFormatting;
using Kingdom.Run.TownEvent;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Application.Localisation.TextFormatting
{
    [CreateAssetMenu(fileName = "Text Formatter", menuName = "Kingdom/Localisation/New TextFormatter", order = 2)]
    public class TextFormatter : ScriptableObject
    {
        #region VARIABLES

        #region Inspector

        /// <summary>
        /// Maps the actor names used in tags to ActorId values; the first actor with a matching
        /// text key wins.
        /// </summary>
        [SerializeField] private List<TextFormatterActor> actors = default;
        /// <summary>
        /// SerializeReference keeps each entry's subclass, so derived keywords keep their GetValue
        /// overrides.
        /// </summary>
        [SerializeReference] private TextFormatterKeyWord[] keyWords = default;

        #endregion Inspector

        #region Properties

        public List<TextFormatterActor> Actor { get => actors; }

        #endregion Properties

        /// <summary>
        /// Each message gets the tag text through GetErrorMessage and is shown in red through
        /// rich-text color tags.
        /// </summary>
        public static class Constants
        {
            //errors
            public const string MissingActor = "<color=red>missing actor for {0}</color>";
            public const string MissingCharacter = "<color=red>missing character ({0})</color>";
            public const string MissingKeyWord = "<color=red>missing key word ({0})</color>";
            public const string MissingRuleKeyWord = "<color=red>missing rule key word for ({0})</color>";
            public const string InvalidPlural = "<color=red>missing plural variations for ({0})</color>";
        }

        #endregion VARIABLES

        #region METHODS

        public virtual string Format(string stringToFormat, List<TextFormatterTextActorAndData> textActorsAndData)
        {
            TextFormatterActor actor;
            // The capture group keeps matched tags in the result, so "Hi [Hero.Name]!" splits into
            // "Hi ", "[Hero.Name]" and "!". A tag cannot contain nested brackets.
            string[] splittedStringToFormat = Regex.Split(stringToFormat, @"([\[][^\[\]]+[\]])");

            // The input variable is reused as the output accumulator from here on.
            stringToFormat = String.Empty;

            string[] splittedActor;
            TextFormatterKeyWord keyWord;
            TextFormatterTextActorAndData actorAndData;
            string[] actorKeywords;
            int j;
            TextGender comparisonGender = TextGender.None;
            bool genderChanged;

            // Looked up once per call for the rules and the mixed-gender plural; it is null if
            // Localizer.language is not a known language.
            Language language = LanguageManager.GetLanguage(Localizer.language);
            // rule is reassigned before every read, so no value carries over from an earlier tag.
            LanguageTextFormattingRule rule = null;

            for (int index = 0; index < splittedStringToFormat.Length; index++)
            {
                // Pieces without '[' are plain text and go straight to the output.
                if (splittedStringToFormat[index].Contains("["))
                {
                    splittedStringToFormat[index] = splittedStringToFormat[index].Replace("[", String.Empty).Replace("]", String.Empty);

                    // Splitting on '.' separates the actor part from the keyword part, so
                    // "Hero.he|she" gives "Hero" and "he|she". Keyword text that contains a dot
                    // gives more than two parts.
                    splittedActor = splittedStringToFormat[index].Split(new char[] { '.' });

                    // A tag without exactly one '.' falls through and is appended with its
                    // brackets removed, so "[Hero]" becomes "Hero".
                    if (splittedActor.Length == 2) //if actor found
                    {
                        if (splittedActor[0].IndexOf(",") == -1)
                        {
                            actor = GetActor(splittedActor[0]);

                            if (actor != null)
                            {
                                // Matches by ActorId, so the caller's list must hold an entry with
                                // the configured actor's id.
                                actorAndData = textActorsAndData.Find((TextFormatterTextActorAndData aCharacter) => { return aCharacter != null && aCharacter.ActorId == actor.Id; });

                                // The error is appended directly, and continue skips the append at
                                // the end, so this tag contributes only the message.
                                if (actorAndData == null || (actorAndData != null && actorAndData.Data == null))
                                {
                                    stringToFormat += GetErrorMessage(Constants.MissingCharacter, splittedActor[1]);
                                    continue;
                                }

                                // A '|' means choosing between variants rather than reading a
                                // value.
                                if (splittedActor[1].IndexOf("|") != -1) //if key word is in the form of [key|alternative key]
                                {
                                    // The whole variant text, such as "a|an", is the rule id. With
                                    // no language loaded, rule stays null and the choice is made
                                    // by gender.
                                    rule = language?.TextRules.GetRule(splittedActor[1]);

                                    if (rule != null)
                                    {
                                        keyWord = GetKeyWord(rule.KeyWord);

                                        if (keyWord != null)
                                        {
                                            actorKeywords = splittedActor[1].Split(new char[] { '|' });

                                            // For a rule with id "a|an", a name keyword and the
                                            // regex "^[aeiou]", the name Anna gives "an" and Boris
                                            // gives "a". Only the first two variants are ever
                                            // used.
                                            if (rule.IsTextMatchingRule(keyWord.GetValue(actorAndData.Data)))
                                            {
                                                splittedStringToFormat[index] = actorKeywords[0];
                                            }
                                            else
                                            {
                                                splittedStringToFormat[index] = actorKeywords[1];
                                            }
                                        }
                                        else
                                        {
                                            splittedStringToFormat[index] = GetErrorMessage(Constants.MissingRuleKeyWord, splittedStringToFormat[index]);
                                        }
                                    }
                                    else
                                    {
                                        actorKeywords = splittedActor[1].Split(new char[] { '|' });
                                        // With no rule for this text, the variants are taken as
                                        // male|female|neutral by index, and the actor's own gender
                                        // picks one.
                                        splittedStringToFormat[index] = GetGenderedText(actorAndData.GetGender(), actorKeywords);
                                    }
                                }
                                else
                                {
                                    keyWord = GetKeyWord(splittedActor[1]);

                                    if (keyWord != null)
                                    {
                                        // Plain keywords are wrapped in bold through GetBoldValue.
                                        splittedStringToFormat[index] = keyWord.GetBoldValue(actorAndData.Data);
                                    }
                                    else
                                    {
                                        splittedStringToFormat[index] = GetErrorMessage(Constants.MissingKeyWord, splittedActor[1]);
                                    }
                                }

                            }
                            else
                            {
                                // An unknown actor name gives an error that quotes the tag text,
                                // brackets already removed.
                                splittedStringToFormat[index] = GetErrorMessage(Constants.MissingActor, splittedStringToFormat[index]);
                            }
                        }
                        else if (splittedActor[1].IndexOf("|") != -1)
                        {
                            // Multiple actors: each comma-separated name is trimmed and looked up,
                            // and genderChanged records whether the genders are not all the same.
                            // For example, [A, B].boys|girls with two female actors gives "girls".
                            string[] actorRefs = splittedActor[0].Split(new char[] { ',' });
                            genderChanged = false;
                            comparisonGender = TextGender.None;

                            actorKeywords = splittedActor[1].Split(new char[] { '|' });

                            for (j = 0; j < actorRefs.Length; j++)
                            {
                                actor = GetActor(actorRefs[j].Trim());

                                if (actor != null)
                                {
                                    actorAndData = textActorsAndData.Find((TextFormatterTextActorAndData aCharacter) => { return aCharacter != null && aCharacter.ActorId == actor.Id; });

                                    if (actorAndData == null || (actorAndData != null && actorAndData.Data == null))
                                    {
                                        stringToFormat += GetErrorMessage(Constants.MissingCharacter, splittedActor[1]);
                                        // The error is appended, the scan stops, and the gendered
                                        // text below is still chosen and appended after it. If the
                                        // first actor failed, the gender is None and the chosen
                                        // text is empty.
                                        break;
                                    }

                                    if (j > 0 && actorAndData.GetGender() != comparisonGender)
                                    {
                                        genderChanged = true;
                                    }

                                    comparisonGender = actorAndData.GetGender();
                                }
                                else
                                {
                                    stringToFormat += GetErrorMessage(Constants.MissingActor, splittedStringToFormat[index]);
                                    break;
                                }
                            }

                            //splittedActor[0] multiple [Elea, Ange].Name|Girls
                            if (genderChanged)
                            {
                                // Mixed genders use the language's configured plural gender, Male
                                // unless config.txt says otherwise, so [A, B].boys|girls with one
                                // of each gives "boys" by default.
                                splittedStringToFormat[index] = GetGenderedText(language.Configuration.MultipleGenderedEntitiesPlural, actorKeywords);
                            }
                            else
                            {
                                // When all genders are the same, or only one name is listed, that
                                // gender picks the variant directly.
                                splittedStringToFormat[index] = GetGenderedText(comparisonGender, actorKeywords);
                            }
                        }
                        else
                        {
                            // Several actors without '|' variants cannot be resolved to one value,
                            // so an error is shown instead.
                            splittedStringToFormat[index] = GetErrorMessage(Constants.InvalidPlural, splittedStringToFormat[index]);
                        }
                    }
                }

                // Whether it holds a resolved value or an error, the piece takes the tag's place
                // in the output.
                stringToFormat += splittedStringToFormat[index];
            }

            return stringToFormat;
        }

        #region Get

        /// <summary>
        /// Returns null when no actor lists the key; keys are compared case-sensitively.
        /// </summary>
        public virtual TextFormatterActor GetActor(string actorKey)
        {
            return actors.Find((TextFormatterActor anActor) => { return anActor.IsKeyMatching(actorKey); });
        }

        /// <summary>
        /// Variants are indexed male 0, female 1, neutral 2. "he|she" with Neutral gives an empty
        /// string because there is no third entry, and TextGender.None or any other value also
        /// gives an empty string.
        /// </summary>
        public virtual string GetGenderedText(TextGender gender, string[] textGenders)
        {
            switch (gender)
            {
                case TextGender.Female:

                    if (textGenders.Length > 1)
                    {
                        return textGenders[1];
                    }

                    break;
                case TextGender.Male:

                    if (textGenders.Length > 0)
                    {
                        return textGenders[0];
                    }

                    break;
                case TextGender.Neutral:

                    if (textGenders.Length > 2)
                    {
                        return textGenders[2];
                    }

                    break;
            }

            return string.Empty;
        }


        /// <summary>
        /// Scans the keyword entries in order and returns the first whose name or alias matches, or
        /// null if none does.
        /// </summary>
        public virtual TextFormatterKeyWord GetKeyWord(string key)
        {
            for (int i = 0; i < keyWords.Length; i++)
            {
                if (keyWords[i].IsKeyMatching(key))
                {
                    return keyWords[i];
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Virtual hook that lets subclasses change how errors are rendered; errorMsg carries a {0}
        /// placeholder for the tag text.
        /// </summary>
        protected virtual string GetErrorMessage(string errorMsg, string targetedText)
        {
            return string.Format(errorMsg, targetedText);
        }

        #endregion METHODS
    }
}
