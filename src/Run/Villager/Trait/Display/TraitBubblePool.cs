/*
 * Pool of TraitBubbleFeedback instances. ShowBubble takes a free one, clamps it to this pool's
 * RectTransform, fills it with SetContent and only then displays it.
 */
using System;
using Kingdom.Application.Generic.Pool;
using Kingdom.Run.Town;
using TPLib;
using static TPLib.UI.FollowElement;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
    public class TraitBubblePool : Pool
    {
        protected override Type PoolableType => typeof(TraitBubbleFeedback);
        
        public void ShowBubble(Kingdom.Run.Villager.Trait.Trait[] traits, int[] quantities, FollowDatas newFollowDatas=null)
        {
            var poolable = GetFreePoolable() as TraitBubbleFeedback;
            // When the pool returns no free TraitBubbleFeedback, the request is dropped and no
            // bubble appears.
            if (poolable != null)
            {
                poolable.ClampRectTransform = transform as RectTransform;
                poolable.SetContent(traits, quantities);
                poolable.Display(newFollowDatas);
            }
        }
    }
}
