/*
 * Shows a cooldown number, coloured one way for zero and another for any other value. Visibility
 * is controlled either by alpha alone or by activating the GameObject.
 */
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
	public class NeighbourhoodPopupCooldownTime : MonoBehaviour
	{
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private TMPro.TextMeshProUGUI timeText;
		[SerializeField] private TMPro.TextMeshProUGUI titleText;
		[SerializeField] private DataColor numberNotZeroColor;
		[SerializeField] private DataColor numberZeroColor;

		public void SetVisible(bool isVisible)
		{
			this.canvasGroup.alpha = isVisible ? 1 : 0;
		}

		/// <summary>
		/// Resets alpha to 1 and forces the text meshes to update before toggling the GameObject,
		/// so a later reactivation starts fully opaque. The title text is optional.
		/// </summary>
		public void SetActive(bool isVisible)
		{
			this.canvasGroup.alpha = 1;
			if (this.titleText != null)
			{
				this.titleText.ForceMeshUpdate();
			}
			this.timeText.ForceMeshUpdate();

			this.gameObject.SetActive(isVisible);
		}

		public void ChangeTime(int newTime)
		{
			this.timeText.text = newTime.ToString();

			// For example, 0 takes numberZeroColor, while 5 or -1 take numberNotZeroColor.
			if (newTime == 0)
			{
				this.timeText.color = this.numberZeroColor._Color;
			}
			else
			{
				this.timeText.color = this.numberNotZeroColor._Color;
			}
		}
	}
}
