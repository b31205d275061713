/*
 * Darkens a slot while a dragged villager is one the slot would not accept.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Slot
{
	public class VillagerSlotNotUsableFeedback : VillagerSlotDragFeedback
	{
		[SerializeField] Image darkenFeedback = null;

		protected override void ReactToDrag(Villager draggedVillager)
		{
			// The darkening is turned off again when the drag ends and the dragged villager
			// becomes null.
			darkenFeedback.enabled = draggedVillager != null && SlotDisplay != null && !SlotDisplay.CanDrop(draggedVillager);
		}
	}
}
