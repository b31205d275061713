/*
 * Meeting-tab single slot whose CanDrop always returns false, so no villager can be dropped onto
 * it.
 */
using Kingdom.Run.Villager;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupMeetingSlot : DatingPopupSingleSlot
    {
        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            return false;
        }
    }
}
