/*
 * Accepts villager slot displays by occupancy: with mustHaveAVillager set only occupied slots
 * match, otherwise only empty ones do.
 */
using Kingdom.Run.Tutorial.Display;
using UnityEngine;

namespace Kingdom.Run.Tutorial
{
	public class TutorialEntryAnchorVillagerSlotCondition : TutorialEntryAnchorCondition
	{
		[SerializeField] private bool mustHaveAVillager = true;

		public override bool IsMatchingAnchorDisplay(TutorialEntry tutorialEntry, TutorialBoxAnchorDisplay anchorDisplay)
		{
			TutorialBoxAnchorDisplayVillagerSlot castedAD = anchorDisplay as TutorialBoxAnchorDisplayVillagerSlot;

			if (castedAD != null)
			{
				Villager.Slot.VillagerSlot linkedVs = castedAD.LinkedVillagerSlotDisplay.VillagerSlot;
				// Displays not linked to a slot are rejected whatever the setting, as are other
				// display types.
				if (linkedVs == null) return false;

				if (mustHaveAVillager) return linkedVs.Villager != null;
				return linkedVs.Villager == null;
			}
			
			return false;
		}
	}
}
