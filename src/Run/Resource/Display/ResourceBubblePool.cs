/*
 * A pool of ResourceBubbleFeedback objects that takes a free bubble, clamps it to the pool's own
 * rect, fills it and displays it.
 */
using UnityEngine;

using Kingdom.Application.Generic.Pool;

using static TPLib.UI.FollowElement;

namespace Kingdom.Run.Resource.Display
{
    public class ResourceBubblePool : Pool
    {
        protected override System.Type PoolableType => typeof(ResourceBubbleFeedback);

        public void ShowBubble(ResourceAmount[] newAmounts, FollowDatas newFollowDatas = null)
        {
            // When the free pooled object is not a ResourceBubbleFeedback, the request is dropped
            // without any message.
            if (GetFreePoolable() is ResourceBubbleFeedback freeBubble)
            {
                freeBubble.ClampRectTransform = transform as RectTransform;
                freeBubble.SetContent(newAmounts);
                freeBubble.Display(newFollowDatas);
            }
        }
    }
}
