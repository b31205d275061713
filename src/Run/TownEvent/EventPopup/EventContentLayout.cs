/*
 * Holds the event content shown by one instantiated layout and drives its show and hide sequences.
 * Refresh sets this layout on each child element, then makes each element redraw from
 * EventContent. Hiding ends with the layout destroying itself, either when the hide sequence
 * completes or at once when there is none.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sequence;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public class EventContentLayout : SerializedMonoBehaviour
	{
		public EventContent EventContent { get; private set; }

		#region Fields
		[SerializeField] private string id;
		[SerializeField] private GenericSequence showSequence;
		[SerializeField] private GenericSequence hideSequence;
		[SerializeField] private EventPopupElement[] eventPopupElements;
		#endregion

		#region Properties
		public string Id { get { return id; } }
		#endregion

		#region Methods

		public void ChangeContent(EventContent newEventContent)
		{
			this.EventContent = newEventContent;
		}

		public void Hide()
		{
			// Pausing the show sequence first stops a half-played show from running alongside the
			// hide animation.
			showSequence?.PauseSequence();
			hideSequence?.PlaySequence();

			// With no hide sequence, the OnComplete handler registered in Awake never fires, so
			// the layout is destroyed here instead.
			if (hideSequence == null)
				DestroyLayout();
		}

		public void Refresh()
		{
			for (int i = 0; i < eventPopupElements.Length; i++)
			{
				// The layout is set on each element before its Refresh, so an element always reads
				// this layout's EventContent.
				eventPopupElements[i].ContentLayout = this;
				eventPopupElements[i].Refresh();
			}
		}

		public void Show()
		{
			hideSequence?.PauseSequence();
			showSequence?.PlaySequence();
		}

		private void DestroyLayout()
		{
			// Refresh uses whatever EventContent the layout holds at this moment; Unity's Destroy
			// only takes effect at the end of the frame.
			Refresh();
			Destroy(gameObject);
		}

		private void Awake()
		{
			showSequence?.Init();
			hideSequence?.Init();

			if (hideSequence != null)
				hideSequence.OnComplete += DestroyLayout;
		}
		#endregion
	}
}
