/*
 * Highlights a slot and plays the grow tween while a dragged villager is one the slot would
 * accept.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Slot
{
	public class VillagerSlotUsableFeedback : VillagerSlotDragFeedback
	{
		[SerializeField] Image highlightFeedback = null;

		protected override void ReactToDrag(Villager draggedVillager)
		{
			// Turned off when the drag ends, since the villager then is null; the tween replays on
			// each change that is still accepted.
			highlightFeedback.enabled = draggedVillager != null && SlotDisplay != null && SlotDisplay.CanDrop(draggedVillager);

			if (highlightFeedback.enabled)
			{
				PlayDisplayTween();
			}
		}
	}
}
