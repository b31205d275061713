/*
 * Binds each slot display to the event slot for the same actor, hiding any display that has
 * nothing to show.
 */
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public class EventPopupSlots : EventPopupElement
	{
		#region Fields

		[SerializeField] private EventPopupSlot[] slots;
		#endregion

		#region Properties

		public EventPopupSlot[] Slots { get { return slots; } }
		#endregion

		#region Methods

		public override void Refresh()
		{
			for (int i = 0; i < slots.Length; i++)
			{
				EventSlot eventSlot = null;

				// A display is bound only when content exists, the event has a slot for its actor,
				// that slot holds a villager, and the actor is not excluded from the layout.
				if (ContentLayout.EventContent != null && ContentLayout.EventContent.Event.Slots.ContainsKey(slots[i].ActorId) && ContentLayout.EventContent.Event.Slots[slots[i].ActorId].Villager != null && !ContentLayout.EventContent.ActorIdToExcludeFromLayout.Contains(slots[i].ActorId))
					eventSlot = ContentLayout.EventContent.Event.Slots[slots[i].ActorId];

				// Passing null clears a display that no longer matches any slot.
				slots[i].ChangeVillagerSlot(eventSlot);

				if (eventSlot != null)
					slots[i].Refresh();

				// Visibility is set last, so a hidden display has already dropped its old slot.
				slots[i].gameObject.SetActive(eventSlot != null);
			}
		}
		#endregion
	}
}
