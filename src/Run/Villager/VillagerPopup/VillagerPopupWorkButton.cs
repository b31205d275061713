/*
 * Drives the villager popup button that takes the player to the villager's workplace. The button
 * follows the villager's family changes to refresh itself. A click closes all popups and moves to
 * the building of the villager's slot.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Option.OptionPopup;
using TPLib;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopupWorkButton : MonoBehaviour
    {
        [SerializeField]
        ButtonInteractableImageDisplay buttonIconDisplay;
        [SerializeField]
        CanvasGroup buttonCanvasGroup;
        [SerializeField]
        Image houseImg;
        [SerializeField]
        TPGenericTooltipDisplayer worklessTooltipDisplayerGeneric;

        public bool IsLocked => TPSingleton<UILinker>.Instance.EventPopup.IsOpened;
        public Villager Villager { get; private set; }

        public void ChangeVillager(Villager newVillager)
        {
            // For the same villager, returning early avoids subscribing Refresh twice to its
            // family.
            if (newVillager == this.Villager)
            {
                return;
            }

            if (this.Villager != null && this.Villager.Family != null)
            {
                this.Villager.Family.OnThisFamilyChanged -= Refresh;
            }

            this.Villager = newVillager;

            if (newVillager != null && newVillager.Family != null)
            {
                this.Villager.Family.OnThisFamilyChanged += Refresh;
            }
        }
        public void OnWorkButtonClick()
        {
            if (this.Villager != null
                && this.Villager.BuildingSlot != null
                && !TPSingleton<UILinker>.Instance.EventPopup.IsOpened)
            {
                // The villager is kept in a local, so the building is reached through the villager
                // captured before every popup is closed.
                Villager villager = this.Villager;
                Popup.CloseAll();
                villager.BuildingSlot.Building.GoToBuilding();
            }
        }
        public void Refresh()
        {
            if (this.Villager != null)
            {
                // The button is clickable only with a building slot and no event popup open. With
                // a slot but an open event popup, it still blocks raycasts but cannot be clicked.
                // The workless tooltip is active only when there is no slot.
                this.buttonCanvasGroup.interactable = !IsLocked && this.Villager.BuildingSlot != null;
                this.buttonCanvasGroup.blocksRaycasts = this.Villager.BuildingSlot != null;
                this.worklessTooltipDisplayerGeneric.enabled = this.Villager.BuildingSlot == null;
                this.buttonIconDisplay.Refresh();
            }
        }
    }
}
