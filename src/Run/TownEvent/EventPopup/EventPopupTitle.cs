/*
 * Draws the event's title by localizing the content's title key, then formatting it with the
 * content's formatter.
 */
using TMPro;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{


	public class EventPopupTitle : EventTextElement
	{
		#region Fields
		[SerializeField] private TextMeshProUGUI eventTitle;
		#endregion

		#region Methods
		protected override void RefreshText()
		{
			if (ContentLayout == null || ContentLayout.EventContent == null)
			{
				return;
			}
			string loca = Localizer.Get(ContentLayout.EventContent.TitleLocaKey);
			eventTitle.text = ContentLayout.EventContent.Formatter.Format(loca);
		}
		#endregion
	}
}
