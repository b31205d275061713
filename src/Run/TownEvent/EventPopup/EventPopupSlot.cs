/*
 * Shows the villager in one event actor slot and lets the player drop a different villager into
 * it.
 */
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
	public class EventPopupSlot : VillagerSlotDisplay
	{
		#region Fields
		/// <summary>
		/// Matched against the event's slot keys by EventPopupSlots.
		/// </summary>
		[SerializeField] private ActorId actorId;
		#endregion

		#region Properties

		public ActorId ActorId { get { return actorId; } }

		#endregion

		#region Methods

		public override bool CanDrop(Villager.Villager droppedVillager)
		{
			// A drop needs the event owner to allow forced population, a non-null villager, and a
			// bound slot that does not already hold that villager.
			return EventOwner.CanForcePopulate && droppedVillager != null && VillagerSlot != null && VillagerSlot.Villager != droppedVillager;
		}

		public override bool DropVillager(Villager.Villager droppedVillager)
		{
			if (!CanDrop(droppedVillager))
				return false;

			// Replaces the villager in the event's own slot, then redraws this display.
			VillagerSlot.ChangeVillager(droppedVillager);

			Refresh();

			return true;
		}
		#endregion
	}
}
