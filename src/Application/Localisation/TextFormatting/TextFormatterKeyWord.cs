/*
 * Base keyword, matched by its name or any alias. Its GetValue returns an empty string, and
 * subclasses override it to read a value from an actor. GetBoldValue wraps that value in rich-text
 * bold tags for direct insertion.
 */
using System;
using UnityEngine;

namespace Kingdom.Application.Localisation.TextFormatting
{
    [Serializable]
    public class TextFormatterKeyWord
    {
        #region VARIABLES

        #region Inspector
                
        [SerializeField] private string keyWord = default;
        [SerializeField] private string[] keyWordAliases = default;

        #endregion Inspector

        #region Properties

        public string KeyWord { get => keyWord; }

        #endregion Properties

        #endregion VARIABLES

        #region METHODS

        /// <summary>
        /// Matching is exact and case-sensitive against both the name and each alias.
        /// </summary>
        public virtual bool IsKeyMatching(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            if (key == keyWord || Array.IndexOf(keyWordAliases, key) != -1)
            {
                return true;
            }

            return false;
        }

        public virtual string GetValue(ITextActor textActor)
        {
            return string.Empty;
        }

        public virtual string GetBoldValue(ITextActor textActor)
        {
            return "<b>" + GetValue(textActor) + "</b>";
        }

        #endregion METHODS
    }
}
