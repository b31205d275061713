/*
 * Placeholder that stays visible only while its villager has no linked work. It is reevaluated
 * whenever that villager's work changes or the villager dies.
 */
using UnityEngine;
using TPLib;

namespace Kingdom.Run.Villager.Work
{
    public class NoWorkDisplay : MonoBehaviour
    {
        private Villager villager;

        /// <summary>
        /// Swaps the OnWorkChanged and OnDied subscriptions to the new villager; it does not call
        /// Refresh itself.
        /// </summary>
        public void ChangeVillager(Villager newVillager)
        {
            if (newVillager == this.villager) return;
            
            if (this.villager != null)
            {
                this.villager.OnWorkChanged -= this.Refresh;
                this.villager.OnDied -= this.Refresh;
            }
            
            if (newVillager != null)
            {
                newVillager.OnWorkChanged += this.Refresh;
                newVillager.OnDied += this.Refresh;
            }

            this.villager = newVillager;
        }

        public void Refresh()
        {
            // A missing villager, building slot or linked work all count as having no work.
            bool hasWork = this.villager != null && this.villager.BuildingSlot != null && this.villager.BuildingSlot.LinkedWork != null;
            this.gameObject.SetActive(!hasWork);
        }

        private void OnDestroy()
        {
            // Passing null detaches the events from the current villager.
            this.ChangeVillager(null);
        }
    }
}
