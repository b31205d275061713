/*
 * Shows a chair image beside a portrait panel whenever the panel's villager holds a building slot
 * whose linked work has the same Id as linkedWork.
 */
using Kingdom.Run.Family;
using UnityEngine;
using UnityEngine.UI;


namespace Kingdom.Run.Villager.Identity.Portrait
{
    public class RoyalChairDisplayer : MonoBehaviour
    {
        [SerializeField] private Image chairImage;
        [SerializeField] private VillagerPortraitPanel linkedPortrait;
        [SerializeField] private Work.Work linkedWork;

        private void DisplayChair(Villager newVillager)
        {
            chairImage.enabled = newVillager != null && newVillager.BuildingSlot != null && newVillager.BuildingSlot.LinkedWork.Id == linkedWork.Id;
        }

        private void Awake()
        {
            // The image updates only when the panel's villager changes.
            linkedPortrait.OnPortraitVillagerChanged += DisplayChair;
        }
    }
}
