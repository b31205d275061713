/*
 * Slides a canvas between the heights of two marker transforms and, if fadeCanvasGroup is set,
 * fades that group along with it. The sibling WorldClickable drives it: hover enter shows the
 * canvas, exit hides it and a press hides it instantly. Start hides it instantly, so it begins out
 * of view. Each move kills both running tweens first, so a new request takes over from an
 * unfinished one.
 */
using DG.Tweening;
using Framework;
using UnityEngine;

namespace Kingdom.Application.Generic.WorldClickable
{
    public class MoveTextFeedback : WorldClickableFeedback
    {
        [SerializeField] Transform canvasTransform = null;
        [SerializeField] Transform canvasShownPos = null;
        [SerializeField] Transform canvasHiddenPos = null;

        [SerializeField] [Range(0,3)] float showInfoTweenDuration = 1;
        [SerializeField] Ease showInfoTweenEasing = Ease.OutCubic;

        [SerializeField] CanvasGroup fadeCanvasGroup = null;
        [SerializeField] [Range(0, 3)] float fadeTweenDuration = 1;
        [SerializeField] Ease fadeTweenEasing = Ease.OutCubic;

        DG.Tweening.Tween fadeTween;
        DG.Tweening.Tween moveInfoCanvasTween;

        void MoveText(bool show, bool instant = false)
        {
            moveInfoCanvasTween?.Kill();
            fadeTween?.Kill();

            // Only the markers' world y is used, and it is read at call time. Moving a marker
            // changes the next destination, and x and z of canvasTransform are left alone.
            float moveTargetValue = show ? canvasShownPos.position.y : canvasHiddenPos.position.y;
            if (!instant)
            {
                // Move and fade have their own durations and eases, so they can finish at
                // different times.
                moveInfoCanvasTween = canvasTransform.DOMoveY(moveTargetValue, showInfoTweenDuration).SetEase(showInfoTweenEasing);
                if (fadeCanvasGroup != null)
                {
                    float alphaValue = show ? 1 : 0;
                    fadeTween = fadeCanvasGroup.DOFade(alphaValue, fadeTweenDuration).SetEase(fadeTweenEasing);
                }
            }
            else
            {
                // Sets position and alpha at once with no tween. This path is used on a press and
                // at startup.
                canvasTransform.PositionY(moveTargetValue);
                if (fadeCanvasGroup != null)
                {
                    fadeCanvasGroup.alpha = show ? 1 : 0;
                }
            }
        }
        void ShowText()
        {
            MoveText(true);
        }

        void HideText()
        {
            MoveText(false);
        }

        void HideTextInstant()
        {
            MoveText(false,true);
        }


        void Start()
        {
            // WorldClickable is cached in the base Awake. When the object has none, no events are
            // hooked up and the text only gets the hide below.
            if (WorldClickable != null)
            {
                WorldClickable.OnEnter += ShowText;
                WorldClickable.OnExit += HideText;
                WorldClickable.OnDown += HideTextInstant;
            }

            // On a click, WorldClickable raises OnDown and then its exit path. The instant hide is
            // then followed by a HideText tween that starts at the hidden position.
            HideTextInstant();
        }
    }
}
