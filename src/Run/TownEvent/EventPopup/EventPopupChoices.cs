/*
 * Fills a fixed set of choice widgets from the current content's choices and forwards clicks to
 * them by index.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	[Serializable]
	public class EventPopupChoices : EventPopupElement
	{
		#region Fields
		[SerializeField] private EventPopupChoice[] choices;
		#endregion

		#region Properties
		#endregion

		#region Methods

		public void OnChoiceClick(int choiceIndex)
		{
			// The index is passed through unchanged as the position in EventChoices; nothing
			// happens when there is no content.
			ContentLayout.EventContent?.EventChoices.Choose(choiceIndex);
		}

		public override void Refresh()
		{
			if (ContentLayout.EventContent == null)
				return;

			for(int i = 0; i < choices.Length; i++)
			{
				// Widgets past the number of choices are hidden. For example, four widgets and two
				// choices leave widgets 2 and 3 inactive.
				choices[i].gameObject.SetActive(ContentLayout.EventContent.EventChoices.Choices.Length > i);

				if (ContentLayout.EventContent.EventChoices.Choices.Length > i)
				{
					choices[i].ChangeChoice(ContentLayout, ContentLayout.EventContent.EventChoices.Choices[i]);
					choices[i].Refresh();
				}
			}
			
		}
		#endregion
	}
}
