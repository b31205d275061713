/*
 * Asset with two gene chance values in the 0 to 1 range and a single resource cost for unlocking a
 * trait. The cost is exposed only as UnlockTraitCosts, which stays null until InitResourceCosts
 * wraps the serialized cost in a ResourceCosts.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Kingdom.Run.Resource;
namespace Kingdom.Run.Villager.Legacy
{
    [CreateAssetMenu(fileName = "Trait Legacy Settings 01", menuName = "Kingdom/Legacy/Trait Legacy Settings", order = 0)]
    public class TraitLegacySettings : SerializedScriptableObject
    {
        [SerializeField]
        [Range(0, 1)]
        private float getFirstGeneChances = .5f;
        [SerializeField]
        [Range(0, 1)]
        private float getSecondGeneChances = .75f;
        [SerializeField]
        private ResourceCost unlockTraitCost;

        public float GetFirstGeneChances => getFirstGeneChances;
        public float GetSecondGeneChances => getSecondGeneChances;

        public ResourceCosts UnlockTraitCosts { get; private set; }

        public void InitResourceCosts()
        {
            UnlockTraitCosts = new ResourceCosts(unlockTraitCost, false);
        }
    }
}
