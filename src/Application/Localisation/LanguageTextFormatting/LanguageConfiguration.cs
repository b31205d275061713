/*
 * Loads per-language settings from a key=value text file under the streaming assets Localization
 * folder, reading only mixed_genders_plural. That entry sets the gender TextFormatter uses when a
 * group of actors has differing genders. Init reads the file line by line, ReadConfigLine splits
 * each line on '=', and RetrieveKeyValue parses the value into a TextGender.
 */
using System.IO;
using Kingdom.Application.Localisation.LanguageTextFormatting;
using Kingdom.Application.Localisation.TextFormatting;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Application.Localisation.LanguageTextFormatting
{
    public class LanguageConfiguration
    {
        #region VARIABLES

        #region Constants
        #endregion Constants

        #region Properties
        public TextGender MultipleGenderedEntitiesPlural { get; protected set; }

        #endregion Properties

        #endregion VARIABLES

        #region METHODS

        public LanguageConfiguration()
        {
            // Male is the default when the file is absent or has no valid mixed_genders_plural
            // entry.
            MultipleGenderedEntitiesPlural = TextGender.Male;
        }

        public void Init(string languageKey)
        {
            string fileLine = string.Empty;

            // The path is streamingAssets/Localization/languageKey/config.txt.
            string configFilePath = Path.Combine(UnityEngine.Application.streamingAssetsPath, LanguageManager.Constants.LanguagesFolderName, languageKey, Language.Constants.ConfigurationFileName);

            if (File.Exists(configFilePath))
            {
                using (StreamReader configFileStream = new StreamReader(configFilePath))
                {
                    while ((fileLine = configFileStream.ReadLine()) != null)
                    {
                        ReadConfigLine(fileLine);
                    }
                }
            }
            else
            {
                TPDebug.Log("No language configuration file found for " + languageKey + " language.", null);
            }
        }

        protected void ReadConfigLine(string line)
        {
            if (line.IndexOf("=") != -1)
            {
                string[] split = line.Split(new char[] { '=' });

                // A line with more than one '=' splits into three or more parts and is ignored.
                // Key and value are not trimmed, so a line such as "mixed_genders_plural = female"
                // gives the key "mixed_genders_plural " and does not match.
                if (split.Length == 2)
                {
                    RetrieveKeyValue(split[0], split[1]);
                }
            }
        }

        protected void RetrieveKeyValue(string key, string value)
        {
            TextGender textGender;
            // Parsing ignores case, so "Female" and "FEMALE" both give TextGender.Female. An
            // unparsable value leaves the current setting in place.
            if (key == "mixed_genders_plural" && System.Enum.TryParse<TextGender>(value.ToLower(), true, out textGender))
            {
                MultipleGenderedEntitiesPlural = textGender;
            }
        }

        #endregion METHODS
    }
}
