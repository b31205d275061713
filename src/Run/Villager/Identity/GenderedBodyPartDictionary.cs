/*
 * Looks up gendered body part pairs by string id in a dictionary stored in the asset, and returns
 * the variant for the requested sex.
 */
using System.Collections.Generic;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity {
    [CreateAssetMenu(fileName = "Gendered Body Part Dictionary 01",
        menuName = "Kingdom/Villager/Identity/New Gendered Body Part Dictionary", order = 0)]
    public class GenderedBodyPartDictionary : SerializedScriptableObject {
        [SerializeField] private Dictionary<string, GenderedBodyPart> bodyPartDictionary;

        /// <summary>
        /// Without isFemale the male variant is returned. An id missing from the dictionary yields
        /// null instead of throwing.
        /// </summary>
        public virtual BodyPart GetBodyPart(string bodyPartId, bool isFemale = false) {
            if (!bodyPartDictionary.ContainsKey(bodyPartId)) {
                return null;
            }

            return bodyPartDictionary[bodyPartId].GetBodyPart(isFemale);
        }
    }
}
