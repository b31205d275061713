/*
 * An anchor display variant that also exposes an inspector-assigned unlockable slot display;
 * positioning and anchor registration come from the base class.
 */
namespace Kingdom.Run.Tutorial.Display {
	using Kingdom.Run.Villager.Slot;
	using TPLib;
	using TPLib.Log;
	using UnityEngine;

	public class TutorialBoxAnchorDisplayUnlockableSlot : TutorialBoxAnchorDisplay {
		[SerializeField] private UnlockableSlotDisplay unlockableSlotDisplay;

		public UnlockableSlotDisplay LinkedUnlockableSlotDisplay => unlockableSlotDisplay;
	}
} // namespace Kingdom.Run.Tutorial.Display
