/*
 * Work asset type whose cloth id is a fixed constant, so every Titled Noble Apprentice work shares
 * one outfit entry in WorkBodyPartDictionary instead of using its own Id.
 */
using UnityEngine;
using TPLib;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Villager.Work
{
    [CreateAssetMenu(fileName = "Titled Noble Apprentice Work 01", menuName = "Kingdom/Villager/Work/Titled Noble Apprentice Work", order = 0)]
    public class TitledNobleApprenticeWork : Work
    {
        public override string ClothId => Constants.TitledNobleApprenticeClothId;

        public static class Constants
        {
            public const string TitledNobleApprenticeClothId = "TitledNobleApprentice";
        }
    }
}
