/*
 * Shows a building's worker slots on the default popup page and switches the slot and title
 * backgrounds between the normal and the illegal sprites.
 */
using UnityEngine;
using UnityEngine.UI;

using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Town;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupSlotsPanel : MonoBehaviour
    {
        [SerializeField]
        private BuildingPopupWorkerSlot[] workerSlots;

        [SerializeField]
        private Image slotsBGImage;
        [SerializeField]
        private Sprite slotsBGNormal;
        [SerializeField]
        private Sprite slotsBGIllegal;
        [SerializeField]
        private Image titleBGImage;
        [SerializeField]
        private Sprite titleBGNormal;
        [SerializeField]
        private Sprite titleBGIllegal;

        public void Hide()
        {
            for (int i = 0; i < workerSlots.Length; i++)
            {
                workerSlots[i].Hide();
            }
        }

        public void Refresh(Building building)
        {
            // One display per building slot: displays beyond the building's slot count are hidden,
            // and building slots beyond the number of displays are not shown. Each bound display
            // is refreshed immediately.
            for (int i = 0; i < workerSlots.Length; i++)
            {
                workerSlots[i].gameObject.SetActive(i < building.BuildingSlots.Length);

                if (i < building.BuildingSlots.Length)
                {
                    workerSlots[i].ChangeVillagerSlot(building.BuildingSlots[i]);
                    workerSlots[i].Refresh();
                }
            }

            // Any IllegalBuilding gets the illegal sprites, whatever its effects.
            slotsBGImage.sprite = building is IllegalBuilding ? slotsBGIllegal : slotsBGNormal;
            titleBGImage.sprite = building is IllegalBuilding ? titleBGIllegal : titleBGNormal;
        }

        public void Show()
        {
            for (int i = 0; i < workerSlots.Length; i++)
            {
                workerSlots[i].Show();
            }
        }
    }
}
