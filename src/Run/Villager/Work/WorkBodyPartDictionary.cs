/*
 * Asset that maps a work's ClothId to a gendered outfit, used to pick the clothing body part for a
 * work.
 */
using UnityEngine;
using TPLib;
using Sirenix.OdinInspector;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Town;
using System.Collections.Generic;

namespace Kingdom.Run.Villager.Work
{
    [CreateAssetMenu(fileName = "WorkBodyPartDictionary 01", menuName = "Kingdom/Villager/Work/WorkBodyPartDictionary", order = 0)]
    public class WorkBodyPartDictionary : SerializedScriptableObject
    {
        [SerializeField]
        private Dictionary<string, GenderedBodyPart> workBodyPartDictionary;

        public BodyPart GetBuildingCloth(Work work, bool isFemale = false)
        {
            // A missing cloth id logs a warning through the town's villager owner and returns null
            // instead of throwing.
            if (!this.workBodyPartDictionary.ContainsKey(work.ClothId))
            {
                TPSingleton<TownManager>.Instance.VillagerOwner.LogWarning("WorkBodyPartDictionary does not contain " + work.ClothId + " as work id.");
                return null;
            }

            return this.workBodyPartDictionary[work.ClothId].GetBodyPart(isFemale);
        }
    }
}
