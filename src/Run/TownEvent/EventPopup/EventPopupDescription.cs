/*
 * Draws the event's description text by localizing the content's description key, then running it
 * through the content's formatter.
 */
using TMPro;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public class EventPopupDescription : EventTextElement
	{
		#region Fields
		[SerializeField] private TextMeshProUGUI eventDescription;
		#endregion

		#region Properties
		protected TextMeshProUGUI EventDescription { get { return eventDescription; } }
		#endregion

		#region Methods
		protected override void RefreshText()
		{
			if (ContentLayout == null || ContentLayout.EventContent == null)
				return;
			// Localization comes first; the formatter then fills in the event-specific parts of
			// the localized string.
			string loca = Localizer.Get(ContentLayout.EventContent.DescriptionLocaKey);
			eventDescription.text = ContentLayout.EventContent.Formatter.Format(loca);
		}
		#endregion
	}
}
