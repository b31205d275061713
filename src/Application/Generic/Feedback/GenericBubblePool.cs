/*
 * Text bubble pool: ShowBubble takes a free or new bubble, sets its clamp area to this pool's
 * rect, sets the text, then displays it.
 */
using System;
using TMPro;
using TPLib;
using static TPLib.UI.FollowElement;
using UnityEngine;

namespace Kingdom.Application.Generic.Feedback
{
    public class GenericBubblePool : Pool.Pool
    {
        protected override Type PoolableType => typeof(GenericBubbleFeedback);


        public void ShowBubble(string newText, FollowDatas newFollowDatas = null)
        {
            GenericBubbleFeedback instantiatedBubbleFeedback = GetFreePoolable() as GenericBubbleFeedback;
            // Null when every bubble is displayed and poolLimit is reached, and the request is
            // then dropped.
            if (instantiatedBubbleFeedback == null)
                return;

            instantiatedBubbleFeedback.ClampRectTransform = transform as RectTransform;

            instantiatedBubbleFeedback.SetContent(newText);
            instantiatedBubbleFeedback.Display(newFollowDatas);
        }
    }
}
