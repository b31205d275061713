/*
 * Builds a paused sequence that moves and scales several rects, each described by a RectMoveAnim
 * or RectScaleAnim entry given the show flag. Move entries' initial tweens are appended first,
 * then every move and scale tween is inserted at its own delay so they overlap on one timeline. A
 * null array is skipped.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Kingdom.Application.Generic.Sequence
{
	[Serializable]
	public class LayoutShowSequence : GenericSequence
	{
		[SerializeField, UnityEngine.Tooltip("It will determinates if the rect will move to their normal or delta position.")] private bool show = true;
		[SerializeField] private RectMoveAnim[] rectToMove;
		[SerializeField] private RectScaleAnim[] rectToScale;

		public override void Init()
		{
			base.Init();

			int i = 0;

			if (rectToMove != null)
			{
				for (; i < rectToMove.Length; i++)
				{
					// Every entry receives Init(show) before any of its tweens is requested in the
					// loops below.
					rectToMove[i].Init(show);
				}

				i = 0;

				for (; i < rectToMove.Length; i++)
				{
					this.Sequence.Append(rectToMove[i].GetInitTween());
				}

				i = 0;

				for (; i < rectToMove.Length; i++)
				{
					// Insert uses each entry's delay as an absolute time from the sequence start,
					// not an offset from the previous tween.
					this.Sequence.Insert(rectToMove[i].RectMoveTweenDelay, rectToMove[i].GetMoveTween());
				}
			}

			if (rectToScale != null)
			{
				i = 0;

				for (; i < rectToScale.Length; i++)
				{
					rectToScale[i].Init(show);
				}

				i = 0;

				for (; i < rectToScale.Length; i++)
				{
					// Scale entries add no initial tween, only their delayed scale tween.
					this.Sequence.Insert(rectToScale[i].RectScaleTweenDelay, rectToScale[i].GetScaleTween());
				}
			}
		}
	}
}
