/*
 * Asset that maps a wardrobe layer id and an age step to a gendered set of body parts, and answers
 * single body-part requests through that chain. GetBodyPart warns and returns null for empty ids
 * or an unknown layer. It returns null without a warning when the layer has no entry for the age
 * step.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity
{
    [CreateAssetMenu(fileName = "Clothes Wardrobe Body Part Dictionary 01", menuName = "Kingdom/Villager/Identity/WardrobeBodyPart/new Wardrobe Body Part Dictionary")]
    public class WardrobeBodyPartDictionary : SerializedScriptableObject
    {
        #region Inner Classes
        public class Constants
        {
            #region Open members

            #region Constant Values
            // General
            public const string LogId = nameof(WardrobeBodyPartDictionary);
            #endregion

            #endregion
        }
        #endregion

        #region Public Members

        #region Methods
        /// <summary>
        /// Example: ('WorkClothes', Adult, id) finds the WorkClothes layer, then its Adult entry,
        /// and leaves the final choice by id and sex to GenderedBodyPartDictionary.
        /// </summary>
        public virtual BodyPart GetBodyPart(AgeStepId theAgeStepId, string wardrobeLayerId, string bodyPartId, bool isFemale = false) 
        {
            if(string.IsNullOrEmpty(wardrobeLayerId) || string.IsNullOrEmpty(bodyPartId))
            {
                LogWarning(this.name + " is trying to retrieve a body part with invalid parameters, wardrobeLayerId: " + wardrobeLayerId + ", bodyPartId: " + bodyPartId);
                return null;
            }

            if (wardrobeDictionary.ContainsKey(wardrobeLayerId))
            {
                ageStepIdDictionary = wardrobeDictionary[wardrobeLayerId];

                if (ageStepIdDictionary.ContainsKey(theAgeStepId))
                {
                    bodyPartDictionary = ageStepIdDictionary[theAgeStepId];

                    return bodyPartDictionary.GetBodyPart(bodyPartId, isFemale);
                }
            }
            else
            {
                LogWarning("Failed to find a wardrobe layer with id: '" + wardrobeLayerId + "'");
            }

            return null;
        }
        #endregion
        #endregion

        #region Protected Members

        #region Fields
        [SerializeField] Dictionary<string, Dictionary<AgeStepId, GenderedBodyPartDictionary>> wardrobeDictionary;

        /// <summary>
        /// Scratch fields that each GetBodyPart call overwrites; they keep the last resolved
        /// entries between calls.
        /// </summary>
        private Dictionary<AgeStepId, GenderedBodyPartDictionary> ageStepIdDictionary;
        private GenderedBodyPartDictionary bodyPartDictionary;
        #endregion

        #region Methods
        /// <summary>
        /// Tags every warning with the class name as its log id.
        /// </summary>
        protected void LogWarning(string logContent)
        {
            CLoggerManager.Log(logContent, LogType.Warning, CLogLevel.Warning, true, Constants.LogId);
        }
        #endregion
        #endregion
    }
}
