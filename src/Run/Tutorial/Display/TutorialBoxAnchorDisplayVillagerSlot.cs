/*
 * An anchor display variant that also exposes an inspector-assigned villager slot display,
 * otherwise behaving as its base class.
 */
namespace Kingdom.Run.Tutorial.Display {
	using Kingdom.Run.Villager.Slot;
	using TPLib;
	using TPLib.Log;
	using UnityEngine;

	public class TutorialBoxAnchorDisplayVillagerSlot : TutorialBoxAnchorDisplay {
		[SerializeField] private VillagerSlotDisplay villagerSlotDisplay;

		public VillagerSlotDisplay LinkedVillagerSlotDisplay => villagerSlotDisplay;
	}
} // namespace Kingdom.Run.Tutorial.Display
