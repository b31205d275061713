/*
 * Accepts unlockable slot displays whose slot lock state equals mustBeLocked. Other display types,
 * and displays with no slot, are rejected.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Tutorial.Display;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Tutorial
{
	public class TutorialEntryAnchorUnlockableSlotCondition : TutorialEntryAnchorCondition
	{
		/// <summary>
		/// Defaults to false, so unlocked slots match unless this is set.
		/// </summary>
		[SerializeField] private bool mustBeLocked;
		
		public override bool IsMatchingAnchorDisplay(TutorialEntry tutorialEntry, TutorialBoxAnchorDisplay anchorDisplay)
		{
			TutorialBoxAnchorDisplayUnlockableSlot castedAD = anchorDisplay as TutorialBoxAnchorDisplayUnlockableSlot;

			if (castedAD != null)
			{
				IUnlockable linkedUs = castedAD.LinkedUnlockableSlotDisplay.UnlockableVillagerSlot;
				if (linkedUs == null) return false;

				return linkedUs.IsLocked == mustBeLocked;
			}
			
			return false;
		}
	}
}
