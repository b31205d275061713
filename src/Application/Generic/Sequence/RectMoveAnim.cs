/*
 * Describes one RectTransform slide between its recorded anchored position and rectDeltaPos as
 * DOTween tweens. Init must run first to record the starting position and the direction.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Sequence
{
	[System.Serializable]
	public class RectMoveAnim
	{
		[ SerializeField] private RectTransform rectTransform			= null;
		[ SerializeField] private Vector3 rectDeltaPos 					= new Vector3();
		[ SerializeField, Range( 0, 5 ) ] private float rectMoveTweenDuration	    = 1f;
		[ SerializeField] private Ease rectMoveTweenEasing				= Ease.OutCubic;
		[ SerializeField, Range( 0, 5 ) ] private float rectMoveTweenDelay	    	= 0f;

		private Vector3 rectPosInit			= new Vector3();
		private bool show					= false;
		
		public float RectMoveTweenDelay
		{
			get { return rectMoveTweenDelay; }
		}

		public DG.Tweening.Tween GetInitTween()
		{
			// Zero-duration tween that snaps to the start: rectDeltaPos when showing, the recorded
			// position when hiding.
			return rectTransform.DOAnchorPos( show ? rectDeltaPos : rectPosInit, 0 );
		}
		
		public DG.Tweening.Tween GetMoveTween()
		{
			// Showing slides back from rectDeltaPos to the recorded position; hiding slides out to
			// rectDeltaPos.
			return rectTransform.DOAnchorPos( show ? rectPosInit : rectDeltaPos, rectMoveTweenDuration ).SetEase( rectMoveTweenEasing );
		}

		public void Init( bool isShowing = true )
		{
			rectPosInit	= rectTransform.anchoredPosition;
			show					= isShowing;
		}

		private void AutoFillDeltaPos()
		{
			if( rectTransform == null )
				return;
			
			rectDeltaPos = rectTransform.anchoredPosition;
		}
	}
}
