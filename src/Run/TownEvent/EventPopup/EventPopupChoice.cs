/*
 * Binds one EventChoice to a label and its tooltip. EventPopupChoices hands the choice over with
 * ChangeChoice before calling Refresh. RefreshText then finds the choice's position in the
 * content's choices and uses it to build the localization key for the label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using TPLib;
using Kingdom.Run.TownEvent.EventTooltip;
using System;
using TPLib.Localization;
using Kingdom.Application.Generic;

namespace Kingdom.Run.TownEvent.EventPopup
{
	[Serializable]
	public class EventPopupChoice : EventTextElement
	{
		#region Fields

		[SerializeField] private TextMeshProUGUI choiceText;
		[SerializeField] private EventChoiceTooltipDisplayer eventChoiceTooltipDisplayer;
		[SerializeField] private EventChoiceTooltipScrollView eventChoiceTooltipScrollView;
		
		#endregion

		#region Properties

		public EventChoice EventChoice { get; private set; }

		#endregion

		#region Methods

		public void ChangeChoice(EventContentLayout newLayout, EventChoice newChoice)
		{
			if (newLayout != ContentLayout)
				ContentLayout = newLayout;

			if (newChoice != EventChoice)
				EventChoice = newChoice;

			//We need to send now the choice modifiers to the tooltip.
			eventChoiceTooltipDisplayer?.ChangeChoice(EventChoice);

			// Points the choice's scroll view at the shared default event-choice tooltip's
			// ScrollRect.
			eventChoiceTooltipScrollView.SetScrollRect(TPSingleton<UILinker>.Instance.DefaultEventChoiceTooltip.ScrollRect);
		}

		public override void Refresh()
		{
			// An element that has not yet been given a choice or a layout draws nothing.
			if (EventChoice == null || ContentLayout == null)
				return;

			base.Refresh();
		}

		protected override void RefreshText()
		{
			if (EventChoice == null || ContentLayout == null || ContentLayout.EventContent == null)
				return;

			// The key depends on the choice's position. For example, index 2 in content "Harvest"
			// gives "Event_Choice_2_Harvest". A choice missing from the array gets an index of -1.
			int choiceIndex = Array.IndexOf(ContentLayout.EventContent.EventChoices.Choices, EventChoice);
			string loca = Localizer.Get($"Event_Choice_{choiceIndex}_{ContentLayout.EventContent.Id}");
			choiceText.text = ContentLayout.EventContent.Formatter.Format(loca);
		}
		#endregion
	}
}
