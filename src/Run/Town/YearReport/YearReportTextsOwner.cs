/*
 * Returns report texts looked up by key from a dictionary filled in the inspector, and returns the
 * key itself when the key is missing. Format fills a found text through string.Format. When the
 * text's placeholders do not fit the parameters, Format logs a warning and the exception and
 * returns the raw key.
 */
namespace Kingdom.Run.Town.YearReport
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Framework;
    using TPLib.Log;

    #region Inspector variables
    [CreateAssetMenu(fileName = "Year Report Texts Owner", menuName = "Kingdom/Year Report/New YearReportTextsOwner", order = 2)]
    public class YearReportTextsOwner : Owner
    {
        [SerializeField] private Dictionary<string, string> textsDictionary = null;
        #endregion

        #region Public methods

        public string GetText(string textKey)
        {
            if (!textsDictionary.ContainsKey(textKey))
            {
                return textKey; // Default return value
            }

            return textsDictionary[textKey];
        }

        public string Format(string textKey, params object[] parameters)
        {
            if(!textsDictionary.ContainsKey(textKey))
            {
                return textKey; //Default return value
            }

            try
            {
                // For example, a stored text "Year {0}" with parameter 3 gives "Year 3".
                return string.Format(GetText(textKey), parameters);
            }
            catch(FormatException e)
            {
                LogWarning(string.Concat("Error when getting ", textKey, " in YearReportTextsOwner"));
                LogException(e);
                return textKey;
            }
        }
        #endregion
    }
}
