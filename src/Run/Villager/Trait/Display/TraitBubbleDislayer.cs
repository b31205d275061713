/*
 * Listens to an IApplyTraitDisplay, either the serialized one or the first found up the parent
 * hierarchy at Start. Each time it reports applied traits, it asks the shared TraitBubblePool to
 * show a bubble with those traits and their quantities. The handler added in Start is removed
 * again in OnDestroy.
 */
using Kingdom.Application.Generic.Feedback;
using Kingdom.Run.Villager.Trait.Display.Interfaces;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
    public class TraitBubbleDislayer : GenericBubbleDisplayer
    {
        [SerializeField]
        private IApplyTraitDisplay traitDisplay;

        private void OnDestroy()
        {
            if (traitDisplay != null)
            {
                traitDisplay.OnTraitsApplied -= ShowCost;
            }
        }

        private void ShowCost(Kingdom.Run.Villager.Trait.Trait[] traits, int[] quantities)
        {
            // FollowDatas is forwarded only when OverrideFollowDatas is set; otherwise null is
            // passed, which is ShowBubble's default.
            TPLib.TPSingleton<Kingdom.Application.Generic.Pool.PoolLinker>.Instance.TraitBubblePool.ShowBubble(traits, quantities, OverrideFollowDatas ? FollowDatas : null);
        }
        
        private void Start()
        {
            if (traitDisplay == null)
            {
                traitDisplay = GetComponentInParent<IApplyTraitDisplay>();
            }
            
            if (traitDisplay != null)
            {
                traitDisplay.OnTraitsApplied += ShowCost;
            }
        }
    }
}
