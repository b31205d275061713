/*
 * Button in the villager popup that takes the player to the villager's home. It follows the
 * villager's family so its state refreshes when the family changes. It cannot be used while the
 * event popup is open or when the villager is homeless.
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
    public class VillagerPopupHomeButton : MonoBehaviour
    {
        [SerializeField] ButtonInteractableImageDisplay buttonIconDisplay = default;
        [SerializeField] CanvasGroup buttonCanvasGroup = default;
        [SerializeField] Image houseImg = default;
        [SerializeField] TPGenericTooltipDisplayer homelessTooltipDisplayerGeneric = default;

        public bool IsLocked => UILinker.Instance.EventPopup.IsOpened;

        public Villager Villager { get; private set; }

        public void ChangeVillager(Villager newVillager)
        {
            if (newVillager == this.Villager) { return; }

            // The family handler is subscribed and unsubscribed only when the villager has a
            // family, so a villager without one is never refreshed by family changes.
            if (this.Villager != null && this.Villager.Family != null) { this.Villager.Family.OnThisFamilyChanged -= Refresh; }

            this.Villager = newVillager;

            if (newVillager != null && newVillager.Family != null) { this.Villager.Family.OnThisFamilyChanged += Refresh; }
        }

        public void OnHomeButtonClick()
        {
            // Villager is copied to a local before Popup.CloseAll, so the navigation still targets
            // it if closing popups changes this.Villager.
            if (Villager != null && !Villager.IsHomeless && !UILinker.Instance.EventPopup.IsOpened)
            {
                var tmpVillager = Villager;
                Popup.CloseAll();
                tmpVillager.Family.Liveable.GoToLiveable(true, true);
            }
        }

        public void Refresh()
        {
            if (Villager != null)
            {
                buttonCanvasGroup.interactable = !IsLocked && !Villager.IsHomeless;

                // A locked button still blocks raycasts, while a homeless villager's button stops
                // blocking them and enables its homeless tooltip instead.
                buttonCanvasGroup.blocksRaycasts = !Villager.IsHomeless;
                homelessTooltipDisplayerGeneric.enabled = Villager.IsHomeless;

                buttonIconDisplay.Refresh();
                houseImg.SetNativeSize();
            }
        }
    }
}
