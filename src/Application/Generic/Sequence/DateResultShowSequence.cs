/*
 * Builds a paused fade-only sequence on one canvas group: it snaps the group transparent, fades it
 * in, then, after a delay, fades it out again.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Kingdom.Application.Generic.Sequence
{
	[Serializable]
	public class DateResultShowSequence :GenericSequence
	{
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField][Range(0f, 5f)] private float showTweenDuration = 1f;
		[SerializeField] private Ease showTweenEasing = Ease.OutCubic;
		[SerializeField][Range(0f, 5f)] private float hideTweenDuration = 1f;
		[SerializeField][Range(0f, 5f)] private float hideTweenDelay = 1f;
		[SerializeField] private Ease hideTweenEasing = Ease.OutCubic;

		public override void Init()
		{
			base.Init();

			this.Sequence.Append(canvasGroup.DOFade(0, 0));
			this.Sequence.Append(canvasGroup.DOFade(1, showTweenDuration).SetEase(showTweenEasing));
			// SetDelay postpones this appended fade, so with defaults the group is fully visible
			// from 1 s to 2 s and transparent again at 3 s.
			this.Sequence.Append(canvasGroup.DOFade(0, hideTweenDuration).SetEase(hideTweenEasing).SetDelay(hideTweenDelay));			
		}
	}
}
