/*
 * Tracks a selected index from 0 to MaxIndex inclusive and keeps the arrow buttons and dots in
 * step with it. Init sets the range, shows only the dots up to MaxIndex, then selects the starting
 * index. Arrows and dot clicks all go through ChangeCurrentIndex, which raises
 * OnSelectedIndexChanged only when the index really changes.
 */
using System;

using Sirenix.OdinInspector;

using TPLib.Log;

using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.SelectIndexPanel
{
	public class SelectIndexDisplay : SerializedMonoBehaviour
	{
		[ SerializeField ] private Button previousArrowButton				        = null;
		[ SerializeField ] private SelectIndexPanelArrowHover previousArrowButtonHover	        = null;
		[ SerializeField ] private Button nextArrowButton					        = null;
		[ SerializeField ] private SelectIndexPanelArrowHover nextArrowButtonHover   	        = null;
		[ SerializeField ] private SelectIndexDotDisplay[ ] dots			        = null;
		[ SerializeField ] private bool hideArrowsIfDisabled				        = false;

		public event Action< int > OnSelectedIndexChanged				            = ( a ) => {};

		/// <summary>
		/// Starts at -1 so that Init with any starting index of 0 or more counts as a change and
		/// raises the event.
		/// </summary>
		public int CurrentIndex {get; protected set;}					            = -1;
		public int MaxIndex {get; protected set;}

		public SelectIndexPanelArrowHover NextArrowButtonHover
		{
			get { return nextArrowButtonHover;}
		}

		public SelectIndexPanelArrowHover PreviousArrowButtonHover
		{
			get { return previousArrowButtonHover; }
		}

		public void ChangeCurrentIndex( int newIndex )
		{
			if( newIndex != CurrentIndex )
			{
				CurrentIndex = newIndex;
				RefreshArrowsState();
				OnSelectedIndexChanged( CurrentIndex );
			}
		}

		public void Init( int newMaxIndex, int startingIndex )
		{
			MaxIndex = newMaxIndex;
			RefreshDotsDisplayState();
			ChangeCurrentIndex( startingIndex );
		}

		public void OnPreviousArrowButtonClick()
		{
			// Example: with CurrentIndex 0, Clamp(-1, 0, MaxIndex) gives 0, which equals the
			// current index, so nothing happens.
			ChangeCurrentIndex( Mathf.Clamp( CurrentIndex - 1, 0, MaxIndex ) );
		}

		public void OnNextArrowButtonClick()
		{
			ChangeCurrentIndex( Mathf.Clamp( CurrentIndex + 1, 0, MaxIndex ) );
		}

		private void Awake()
		{
			if( dots != null )
			{
				for( int i = 0; i < dots.Length; ++i )
				{
					dots[ i ].AssignIndex( i, this );
					dots[ i ].OnDotClicked += ChangeCurrentIndex;
				}

				// When arrows are disabled rather than hidden, they are forced visible here;
				// RefreshArrowsState then only toggles interactable.
				if( !hideArrowsIfDisabled )
				{
					previousArrowButton?.gameObject.SetActive( true );
					nextArrowButton?.gameObject.SetActive( true );
				}
			}
		}

		private void OnDestroy()
		{
			for( int i = 0; i < dots.Length; ++i  )
			{
				dots[ i ].OnDotClicked -= ChangeCurrentIndex;
			}
		}

		private void RefreshArrowsState()
		{
			if( previousArrowButton != null )
			{
				if( hideArrowsIfDisabled )
				{
					// At index 0 there is no previous item; the flag chooses between hiding the
					// button and making it non-interactable.
					previousArrowButton.gameObject.SetActive( CurrentIndex != 0 );
				}
				else
				{
					previousArrowButton.interactable = ( CurrentIndex != 0 );
				}
			}

			if( nextArrowButton != null )
			{
				if( hideArrowsIfDisabled )
				{
				nextArrowButton.gameObject.SetActive( CurrentIndex != MaxIndex );
				}
				else
				{
				nextArrowButton.interactable = ( CurrentIndex != MaxIndex );
				}
			}
		}

		private void RefreshDotsDisplayState()
		{
			for( int i = 0; i < dots.Length; ++i )
			{
				dots[ i ].gameObject.SetActive( i <= MaxIndex );
			}
		}
	}
}
