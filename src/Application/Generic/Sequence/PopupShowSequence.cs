/*
 * Builds a paused popup sequence that fades a canvas group and moves a set of rects, with the show
 * flag choosing the fade direction and the rects' end positions. The entries' initial tweens and
 * the fade are appended in turn, then each move tween is inserted at its own delay from the start.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Kingdom.Application.Generic.Sequence
{
	[Serializable]
	public class PopupShowSequence : GenericSequence
	{
		[SerializeField, UnityEngine.Tooltip("It will determinates if we fade in or out and if the rect will move to their normal or delta position.")] private bool show = true;
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private RectMoveAnim[] rectToAnimate;
		[SerializeField][Range(0.0f, 5.0f)] private float fadeTweenDuration = 1;
		[SerializeField] private Ease fadeTweenEasing = Ease.OutCubic;

		public override void Init()
		{
			base.Init();

			int i = 0;

			if (rectToAnimate != null)
			{
				for (; i < rectToAnimate.Length; i++)
				{
					rectToAnimate[i].Init(show);
				}

				i = 0;

				for (; i < rectToAnimate.Length; i++)
				{
					this.Sequence.Append(rectToAnimate[i].GetInitTween());
				}
			}

			// With show true the group snaps to alpha 0 and fades to 1; with show false it snaps
			// to 1 and fades to 0.
			this.Sequence.Append(canvasGroup.DOFade(show ? 0 : 1, 0));
			this.Sequence.Append(canvasGroup.DOFade(show ? 1 : 0 , fadeTweenDuration).SetEase(fadeTweenEasing));			

			if (rectToAnimate != null)
			{
				i = 0;

				for (; i < rectToAnimate.Length; i++)
				{
					// Inserted at absolute times, so the moves overlap the fade instead of waiting
					// for it to end.
					this.Sequence.Insert(rectToAnimate[i].RectMoveTweenDelay, rectToAnimate[i].GetMoveTween());
				}
			}
		}
	}
}
