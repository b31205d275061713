/*
 * A single portrait that follows the pointer during a drag. It is visible at displayAlpha only
 * while it holds a villager, and TargetSlot records where a drop should land.
 */
using Kingdom.Run.Villager.Slot;
using System;
using TPLib;
using TPLib.UI;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Kingdom.Run.Villager.Identity.Portrait
{
    public class VillagerDraggedPortrait : VillagerPortraitPanel
    {
        [Range(0f, 1f)]
        [SerializeField] private float displayAlpha = .5f;
        [SerializeField] private CanvasGroup portraitCanvasGroup;
        [SerializeField] private FollowElement followElement;

        public bool IsDragging => PortraitVillager != null;
        public VillagerSlotDisplay TargetSlot { get; set; }

        public override void Refresh()
        {
            base.Refresh();

            portraitCanvasGroup.alpha = PortraitVillager != null ? displayAlpha : 0;

            // Follows the pointer only while a villager is held, the same test that IsDragging
            // uses.
            followElement.CurrentFollowDatas.AlwaysFollow = PortraitVillager != null;
        }
    }
}
