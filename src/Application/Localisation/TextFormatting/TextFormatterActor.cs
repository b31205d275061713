/*
 * An inspector entry that links an ActorId to the names writers may use for it in tags;
 * IsKeyMatching compares a tag's actor part case-sensitively against each listed name.
 */
using System;
using Kingdom.Run.TownEvent;
using UnityEngine;

namespace Kingdom.Application.Localisation.TextFormatting
{
    [Serializable]
    public class TextFormatterActor
    {
        #region VARIABLES

        #region Inspector

        [SerializeField] private ActorId id = default;
        [SerializeField] private string[] textKeyWords = default;

        #endregion Inspector

        #region Properties

        public ActorId Id { get => id; }

        #endregion Properties

        #endregion VARIABLES

        #region METHODS

        /// <summary>
        /// Null or empty keys never match, so a tag with an empty actor part, such as "[.Name]",
        /// gives a missing-actor error.
        /// </summary>
        public virtual bool IsKeyMatching(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            for (int i = 0; i < textKeyWords.Length; i++)
            {
                if (textKeyWords[i] == key)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion METHODS
    }
}
