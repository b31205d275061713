/*
 * One ranked box showing a work's ability stars, name and building ornament for a villager.
 * SetWorkEnvironment rebinds the child displays only when the work or villager changed, and
 * Refresh redraws them. The caller must call Refresh after binding.
 */
using UnityEngine;
using TPLib;
using TPLib.UI;
using TPLib.Localization;
using Kingdom.Run.Building.Display;
using Kingdom.Application.Localisation;

namespace Kingdom.Run.Villager.Work
{
    public class WorkAbilityDisplay : MonoBehaviour
    {
        [SerializeField]
        private WorkAbilityStarsPanel starsPanel;

        [SerializeField]
        private WorkNameDisplay workNameDisplay;

        [SerializeField]
        private BuildingOrnamentDisplay buildingOrnamentDisplay;

        [SerializeField]
        private bool hideIfNoWork;

        private Work work;
        private Villager villager;

        public void Refresh()
        {
            this.starsPanel?.RefreshStars();
            this.workNameDisplay?.Refresh();

            this.buildingOrnamentDisplay?.Refresh();
        }

        public void SetWorkEnvironment(Work newWork, Villager newVillager)
        {
            // A null work leaves the previous binding in place; the box is hidden only when
            // hideIfNoWork is set.
            if (newWork == null)
            {
                if (this.hideIfNoWork) this.gameObject.SetActive(false);
                return;
            }
            // The box is reactivated before the equality check, so a hidden box reappears even
            // when it is rebound to the same pair.
            this.gameObject.SetActive(true);
            
            if (newWork == this.work && newVillager == this.villager) return;

            this.starsPanel?.SetWorkEnvironment(newWork.Building, newVillager);
            this.workNameDisplay?.ChangeVillager(newVillager);
            this.workNameDisplay?.ChangeWork(newWork);
            
            this.buildingOrnamentDisplay?.ChangeBuilding(newWork.Building);

            this.work = newWork;
            this.villager = newVillager;
        }

        private void Start()
        {
        }
    }
}
