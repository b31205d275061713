/*
 * Shows a villager's three best works, each in its own WorkAbilityDisplay. ChangeVillager moves
 * the OnResetted subscription to the new villager and rebuilds the ranking. RefreshOrdering asks
 * Work for all works sorted best first, hands the top three to the boxes, then refreshes them so
 * their stars and names redraw.
 */
using UnityEngine;
using TPLib;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Villager.Work
{
    public class BestWorksDisplay : MonoBehaviour
    {
        [SerializeField]
        private WorkAbilityDisplay firstPlaceWorkAbilityDisplay;
        [SerializeField]
        private WorkAbilityDisplay secondPlaceWorkAbilityDisplay;
        [SerializeField]
        private WorkAbilityDisplay thirdPlaceWorkAbilityDisplay;

        private Villager villager;

        public void ChangeVillager(Villager newVillager)
        {
            // Same villager means there is nothing to rebind or reorder.
            if (this.villager == newVillager) return;
            
            if (newVillager != null) newVillager.OnResetted += this.RefreshOrdering;
            if (this.villager != null) this.villager.OnResetted -= this.RefreshOrdering;
            this.villager = newVillager;

            this.RefreshOrdering();
        }

        public void RefreshOrdering()
        {
            if (this.villager == null) return;
            // Sorted in descending order by default, so index 0 holds the highest ability. The
            // list is expected to hold at least three works.
            Work[] worksByAbility = Work.GetWorksOrderedByAbility(this.villager);

            this.UpdateFirstPlaceBox(worksByAbility[0]);
            this.UpdateSecondPlaceBox(worksByAbility[1]);
            this.UpdateThirdPlaceBox(worksByAbility[2]);
            // SetWorkEnvironment does not redraw anything by itself, so the boxes are refreshed
            // after all three are bound.
            this.Refresh();
        }

        public void Refresh()
        {
            this.firstPlaceWorkAbilityDisplay.Refresh();
            this.secondPlaceWorkAbilityDisplay.Refresh();
            this.thirdPlaceWorkAbilityDisplay.Refresh();
        }

        private void UpdateFirstPlaceBox(Work bestWork)
        {
            this.firstPlaceWorkAbilityDisplay.SetWorkEnvironment(bestWork, this.villager);
        }

        private void UpdateSecondPlaceBox(Work bestWork)
        {
            this.secondPlaceWorkAbilityDisplay.SetWorkEnvironment(bestWork, this.villager);
        }

        private void UpdateThirdPlaceBox(Work bestWork)
        {
            this.thirdPlaceWorkAbilityDisplay.SetWorkEnvironment(bestWork, this.villager);
        }
    }
}
