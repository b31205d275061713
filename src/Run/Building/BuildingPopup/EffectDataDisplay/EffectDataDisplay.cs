/*
 * Base for a single effect entry in a building popup: it holds the effect data and the worker
 * slot, and gives subclasses helpers to set the icon sprite and the value text. The setters only
 * store values; the owning group calls Refresh afterwards to redraw.
 */
namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    using Kingdom.Run.Building.BuildingProduction;
    using Kingdom.Run.Building.BuildingProduction.EffectData;
    using Kingdom.Run.Villager;
    using TMPro;
    using TPLib;
    using TPLib.UI.Tooltips;
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class EffectDataDisplay : MonoBehaviour {
        [SerializeField] private Image effetIcon;
        [SerializeField] private DataSpriteDictionary iconDictionary;
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;
        [SerializeField] private TextMeshProUGUI amountNeededText;
        [SerializeField] private bool canRefreshTooltipDirection;

        private Villager villager;

        public WorkerSlot WorkerSlot { get; private set; }
        public ProductionEffectData ProductionEffectData { get; set; }
        protected TextMeshProUGUI AmountNeededText { get { return this.amountNeededText; } }
        protected TPGenericTooltipDisplayer TooltipDisplayer { get { return this.tooltipDisplayer; } }

        /// <summary>
        /// Assigning new data does not redraw the entry; Refresh has to be called after it.
        /// </summary>
        public virtual void ChangeProductionEffectData(ProductionEffectData newProductionEffectData) {
            if (this.ProductionEffectData == newProductionEffectData)
                return;
            this.ProductionEffectData = newProductionEffectData;
        }

        public virtual void ChangeWorkerSlot(WorkerSlot newWorkerSlot) {
            if (newWorkerSlot == this.WorkerSlot)
                return;
            this.WorkerSlot = newWorkerSlot;
        }

        public virtual void Refresh() {

        }

        protected void ChangeIcon(string id) {
            // The object stays active when there is no icon image at all; when there is one, an
            // empty id hides the whole entry.
            this.gameObject.SetActive(!string.IsNullOrEmpty(id) || this.effetIcon == null);
            if (string.IsNullOrEmpty(id) || this.effetIcon == null)
                return;
            this.effetIcon.sprite = this.iconDictionary.GetSpriteById(id);
        }

        protected void ChangeValue(string value) {
            if (this.amountNeededText == null)
                return;
            this.amountNeededText.text = value;
            // An empty value hides only the text object, not the entry.
            this.amountNeededText.gameObject.SetActive(!string.IsNullOrEmpty(value) );
        }

        /// <summary>
        /// Empty hook; the group calls it with the number of displays already filled, so subclasses
        /// can place their tooltip.
        /// </summary>
        public virtual void ChangeTooltipDisplayerFollowData(int index) {

        }
    }
}
