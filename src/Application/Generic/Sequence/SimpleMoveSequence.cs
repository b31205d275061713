/*
 * Builds the base sequence for a group of RectMoveAnim slides that all show or all hide together.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Sequence
{
	[System.Serializable]
	public class SimpleMoveSequence : GenericSequence
	{
        [ SerializeField ]			private RectMoveAnim[ ] rectToAnimate	= null;
        [ SerializeField ]			private bool show						= true;

         public override void Init()
        {
        	base.Init();

            if( rectToAnimate != null )
            {
        	    for( int i = 0; i < rectToAnimate.Length; ++i )
			    {
				    rectToAnimate[ i ].Init( show );
			    }
			
			    for( int i = 0; i < rectToAnimate.Length; ++i )
			    {
				    // The zero-length snap tweens are appended so every rect starts from its start
				    // position.
				    Sequence.Append( rectToAnimate[ i ].GetInitTween() );
			    }
            }

		    if( rectToAnimate != null )
            {
                for( int i = 0; i < rectToAnimate.Length; ++i )
			    {
				    // Insert places each move at its own delay, counted from the sequence start,
				    // so the moves can overlap.
				    Sequence.Insert( rectToAnimate[ i ].RectMoveTweenDelay, rectToAnimate[ i ].GetMoveTween() );
			    }
            }
        }
	}
}
