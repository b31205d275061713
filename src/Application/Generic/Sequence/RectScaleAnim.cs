/*
 * Describes one RectTransform scale tween between full size and rectDeltaScale; Init sets the
 * starting scale and the direction before GetScaleTween is used.
 */
using DG.Tweening;

using UnityEngine;

namespace Kingdom.Application.Generic.Sequence
{
	[System.Serializable]
	public class RectScaleAnim
	{
		[ SerializeField] private RectTransform rectTransform				        = null;
		[ SerializeField, Range( 0, 1 ) ] private float rectDeltaScale 		        = 0f;
		[ SerializeField, Range( 0, 5 ) ] private float rectScaleTweenDuration      = 1f;
		[ SerializeField ] private Ease rectScaleTweenEasing				        = Ease.OutCubic;
		[ SerializeField, Range( 0, 5 ) ] private float rectScaleTweenDelay         = 0f;

		private bool show = false;
		
		public float RectScaleTweenDelay
		{
			get { return rectScaleTweenDelay; }
		}
		
		public DG.Tweening.Tween GetScaleTween()
		{
			return rectTransform.DOScale( show ? 1 : rectDeltaScale, rectScaleTweenDuration ).SetEase( rectScaleTweenEasing );
		}

		public void Init( bool isShowing = true )
		{
			show						    = isShowing;
			// Showing starts at rectDeltaScale and grows to 1, and hiding starts at 1 and shrinks
			// to rectDeltaScale. Example: with a delta of 0.5, showing scales from 0.5 to 1.
			rectTransform.localScale = show ? ( Vector3.one * rectDeltaScale ) : Vector3.one;
		}
	}
}
