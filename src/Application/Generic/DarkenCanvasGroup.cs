/*
 * Dims a canvas group when switched off and restores full opacity when switched on.
 */
using UnityEngine;

namespace Kingdom.Application.Generic
{
	public class DarkenCanvasGroup : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup targetCanvasGroup;

		[SerializeField, Range(0, 1)]
		private float disableAlpha = 0.5f;

		[SerializeField]
		private bool remainsInteractable = true;

		public void Darken(bool isToggled)
		{
			targetCanvasGroup.alpha = isToggled ? 1 : disableAlpha;
			// When off, input and raycasts stay enabled only if remainsInteractable is set; when
			// on, both are enabled.
			targetCanvasGroup.interactable = isToggled || remainsInteractable;
			targetCanvasGroup.blocksRaycasts = isToggled || remainsInteractable;
		}
	}
}
