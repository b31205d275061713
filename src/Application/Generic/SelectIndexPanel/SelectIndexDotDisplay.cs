/*
 * Draws one dot of a SelectIndexDisplay, using the selected sprite for the current index or while
 * hovered. AssignIndex links the dot to the display and subscribes it to index changes. A pointer
 * press reports the dot's index through OnDotClicked, which the display wires to
 * ChangeCurrentIndex.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.SelectIndexPanel
{
	public class SelectIndexDotDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
	{
		[ SerializeField ] private Sprite selectedSprite	        = null;
		[ SerializeField ] private Sprite unselectedSprite	        = null;
		[ SerializeField ] private Image image				        = null;

		public event Action< int > OnDotClicked				        = ( a ) => { };

		private SelectIndexDisplay choiceIndexDisplay				= null;

		private int linkedIndex										= 0;

		public void AssignIndex( int index, SelectIndexDisplay newChoiceIndexDisplay )
		{
			linkedIndex = index;
			choiceIndexDisplay = newChoiceIndexDisplay;
			choiceIndexDisplay.OnSelectedIndexChanged += CheckUpdateState;
			UpdateState();
		}

		public void OnPointerEnter( PointerEventData eventData )
		{
			image.sprite = selectedSprite;
			image.SetNativeSize();
		}

		public void OnPointerExit( PointerEventData eventData )
		{
			// On leaving, the dot keeps the selected sprite if it is the current one.
			if( choiceIndexDisplay.CurrentIndex != linkedIndex )
			{
				image.sprite = unselectedSprite;
				image.SetNativeSize();
			}
		}

		public void OnPointerDown( PointerEventData eventData )
		{
			OnDotClicked( linkedIndex );
		}

		private void CheckUpdateState( int selectedIndex )
		{
			UpdateState();
		}

		private void OnDestroy()
		{
			if( choiceIndexDisplay != null )
			{
				choiceIndexDisplay.OnSelectedIndexChanged -= CheckUpdateState;
			}
		}

		private void UpdateState()
		{
			// Inactive dots, such as those past MaxIndex, are not updated.
			if( gameObject.activeSelf )
			{
				// SetNativeSize resizes the image to match whichever sprite is set.
				image.sprite = ( choiceIndexDisplay.CurrentIndex == linkedIndex ) ? selectedSprite : unselectedSprite;
				image.SetNativeSize();
			}
		}
	}
}
