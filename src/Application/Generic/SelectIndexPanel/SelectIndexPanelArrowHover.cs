/*
 * Records whether the pointer is over an arrow, counting it as hovered only if its Selectable is
 * missing or interactable when the pointer enters.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.SelectIndexPanel
{
	public class SelectIndexPanelArrowHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[ SerializeField ] private Selectable interactableElement	= null;
		public bool IsHovered {get; private set;}					= false;

		public void OnPointerEnter( PointerEventData eventData )
		{
			// An arrow entered while disabled stays unhovered even if it becomes interactable
			// before the pointer leaves.
			ChangeIsHovered( interactableElement == null || interactableElement.interactable );
		}

		public void OnPointerExit( PointerEventData eventData )
		{
			ChangeIsHovered( false );
		}

		private void ChangeIsHovered( bool newHover )
		{
			if( IsHovered != newHover )
			{
				IsHovered = newHover;
			}
		}
	}
}
