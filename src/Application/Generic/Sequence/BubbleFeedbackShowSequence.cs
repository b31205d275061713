/*
 * Builds a paused tween timeline that pops a bubble in and out. The rect starts transparent,
 * flattened to zero height and offset below its anchor, then fades in, rises to Y 0 and regains
 * full height together, holds, and finally fades out while sinking and flattening again.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Kingdom.Application.Generic.Sequence
{
	[Serializable]
	public class BubbleFeedbackShowSequence : GenericSequence
	{
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private RectTransform rectToAnimate;
		[SerializeField][Range(0f, 5f)] private float fadeInTweenDuration = 1f;
		[SerializeField] private Ease fadeInTweenEasing = Ease.OutCubic;
		/// <summary>
		/// Distance below the resting Y of 0 where the rect starts; the default 200 makes it rise
		/// from -200.
		/// </summary>
		[SerializeField][Range(0f, 1000f)] private float startDeltaPosY = 200f;
		[SerializeField] private Ease moveInTweenEasing = Ease.OutCubic;
		[SerializeField] private Ease scaleInTweenEasing = Ease.OutCubic;
		[SerializeField][Range(0f, 5f)] private float delayShown = 1f;
		[SerializeField][Range(0f, 5f)] private float fadeOutTweenDuration = 1f;
		[SerializeField] private Ease fadeOutTweenEasing = Ease.OutCubic;
		[SerializeField][Range(0f, 1000f)] private float endDeltaPosY = 100f;
		[SerializeField] private Ease moveOutTweenEasing = Ease.OutCubic;
		[SerializeField] private Ease scaleOutTweenEasing = Ease.OutCubic;

		public override void Init()
		{
			base.Init();

			this.Sequence.Append(canvasGroup.DOFade(0, 0));
			this.Sequence.Append(rectToAnimate.DOAnchorPosY(-startDeltaPosY, 0));
			this.Sequence.Append(rectToAnimate.DOScaleY(0, 0));

			this.Sequence.Append(canvasGroup.DOFade(1, fadeInTweenDuration).SetEase(fadeInTweenEasing));
			// Inserting at time 0 runs the move and scale alongside the appended fade instead of
			// after it, so with defaults all three end at 1 s.
			this.Sequence.Insert(0,rectToAnimate.DOAnchorPosY(0, fadeInTweenDuration).SetEase(moveInTweenEasing));
			this.Sequence.Insert(0, rectToAnimate.DOScaleY(1, fadeInTweenDuration).SetEase(scaleInTweenEasing));
			
			this.Sequence.AppendInterval(delayShown);

			this.Sequence.Append(canvasGroup.DOFade(0, fadeOutTweenDuration).SetEase(fadeOutTweenEasing));
			// fadeInTweenDuration + delayShown equals the appended fade-out's start, so with
			// defaults the sink and flatten also begin at 2 s and the sequence lasts 3 s.
			this.Sequence.Insert(fadeInTweenDuration + delayShown, rectToAnimate.DOAnchorPosY(-endDeltaPosY, fadeInTweenDuration).SetEase(moveOutTweenEasing));
			this.Sequence.Insert(fadeInTweenDuration + delayShown, rectToAnimate.DOScaleY(0, fadeOutTweenDuration).SetEase(scaleOutTweenEasing));
		}
	}
}
