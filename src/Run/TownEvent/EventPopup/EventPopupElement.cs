/*
 * Base for popup parts that a layout links to itself and then refreshes.
 */
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public abstract class EventPopupElement : MonoBehaviour
	{
		public EventContentLayout ContentLayout { get; set; }

		public abstract void Refresh();
	}
}
