/*
 * Work asset type whose cloth id is a fixed constant, so every Sovereign Apprentice work shares
 * one outfit entry in WorkBodyPartDictionary instead of using its own Id.
 */
using UnityEngine;
using TPLib;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Villager.Work
{
    [CreateAssetMenu(fileName = "Sovereign Apprentice Work 01", menuName = "Kingdom/Villager/Work/Sovereign Apprentice Work", order = 0)]
    public class SovereignApprenticeWork : Work
    {
        public override string ClothId => Constants.SovereignApprenticeClothId;

        public static class Constants
        {
            public const string SovereignApprenticeClothId = "SovereignApprentice";
        }
    }
}
