/*
 * Text label that shows a work name for a villager and is relocalized through
 * DynamicLocalizedMonoBehaviour. It redraws when the villager's work changes or the villager dies.
 * It shows the stored work's name, or the villager's slot name when no work is stored.
 */
using UnityEngine;
using TPLib;
using TMPro;
using TPLib.Localization;
using Kingdom.Application.Localisation;

namespace Kingdom.Run.Villager.Work
{
    public class WorkNameDisplay : DynamicLocalizedMonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI workNameText;

        public Villager Villager { get; private set; }
        public Work Work { get; private set; }

        /// <summary>
        /// Swaps the event subscriptions to the new villager; the label only redraws on the next
        /// Refresh.
        /// </summary>
        public void ChangeVillager(Villager newVillager)
        {
            if (newVillager == this.Villager) return;
            
            if (this.Villager != null)
            {
                this.Villager.OnWorkChanged -= this.Refresh;
                this.Villager.OnDied -= this.Refresh;
            }
            
            if (newVillager != null)
            {
                newVillager.OnWorkChanged += this.Refresh;
                newVillager.OnDied += this.Refresh;
            }

            this.Villager = newVillager;
        }

        public void ChangeWork(Work newWork)
        {
            // Null is ignored, so once a work is stored it stays until another non-null work
            // replaces it.
            if (newWork == this.Work || newWork == null) return;

            this.Work = newWork;
        }

        public void Refresh()
        {
            this.RefreshText();
        }

        protected override void RefreshText()
        {
            // Without a villager the label is hidden and keeps its old text.
            this.workNameText.enabled = this.Villager != null;
            if (this.Villager != null)
            {
                this.workNameText.text = TPSingleton<TextFormattingManager>.Instance.Format(this.Work != null ? this.Work.GetLocalizedWorkName() : Work.GetLocalizedWorkName(this.Villager.BuildingSlot), this.Villager);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // Releases the villager's events so they no longer reach this destroyed label.
            if (this.Villager != null)
            {
                this.Villager.OnWorkChanged -= this.Refresh;
                this.Villager.OnDied -= this.Refresh;
            }
        }
    }
}
