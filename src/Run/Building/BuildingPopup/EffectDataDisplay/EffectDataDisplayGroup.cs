/*
 * Holds pools of effect displays, one array per effect kind, and hands out effect data to them in
 * order during Refresh. Subclasses override Refresh, call the base to zero the per-kind counters,
 * then fill displays through TryAffectDataDisplay, which stops at the group's limit. The group
 * subscribes Refresh to events of the building, the slot, its conditions and the slot villager's
 * primary skill stat, so changes to needs, unlocked productions, production conditions, the worker
 * or that skill redraw it. ChangeBuilding, ChangeBuildingSlot and OnVillagerChanged move those
 * subscriptions, and OnDestroy removes the slot and stat ones.
 */
namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    using Kingdom.Run.Building.BuildingProduction;
    using Kingdom.Run.Building.BuildingProduction.EffectData;
    using Kingdom.Run.Villager;
    using UnityEngine;

    public abstract class EffectDataDisplayGroup : MonoBehaviour {
        /// <summary>
        /// Display pools, one per effect kind; each pairs with a counter below that holds how many
        /// of its entries the current refresh has filled.
        /// </summary>
        [SerializeField] private EffectDataDisplay[] resourceEffectDataDisplays;
        [SerializeField] private EffectDataDisplay[] multipleResourceEffectDataDisplays;
        [SerializeField] private EffectDataDisplay[] serviceEffectDataDisplays;
        [SerializeField] private EffectDataDisplay[] traitEffectDataDisplays;
        [SerializeField] private EffectDataDisplay[] relationEffectDataDisplays;
        [SerializeField] private EffectDataDisplay[] statEffectDataDisplays;

        [SerializeField] private GameObject emptyConditionImage;

        [SerializeField] private bool shouldDisplayValue;
        [SerializeField] private bool canDisplayTraitIfThereIsNoWorker;
        [SerializeField] private int maxEffectToDisplay = 2;
        public BuildingSlot BuildingSlot { get; private set; }
        protected Villager villager;
        public WorkerSlot WorkerSlot {
            get {
                if (this.BuildingSlot == null)
                    return null;
                // Null when there is no slot or when the slot is some other kind of building slot.
                return this.BuildingSlot as BuildingProduction.WorkerSlot;
            }
        }
        protected GameObject EmptyConditionImage { get { return this.emptyConditionImage; } }
        protected EffectDataDisplay[] ResourceEffectDataDisplays { get { return this.resourceEffectDataDisplays; } }
        protected EffectDataDisplay[] MultipleResourceEffectDataDisplays { get { return this.multipleResourceEffectDataDisplays; } }
        protected EffectDataDisplay[] ServiceEffectDataDisplays { get { return this.serviceEffectDataDisplays; } }
        protected EffectDataDisplay[] RelationEffectDataDisplays { get { return this.relationEffectDataDisplays; } }
        protected EffectDataDisplay[] TraitEffectDataDisplays { get { return this.traitEffectDataDisplays; } }
        protected EffectDataDisplay[] StatEffectDataDisplays { get { return this.statEffectDataDisplays; } }
        /// <summary>
        /// When the current slot's building is set, the building is taken through the worker slot;
        /// otherwise the one stored by ChangeBuilding is used.
        /// </summary>
        protected Building Building { get { return this.BuildingSlot?.Building ? this.WorkerSlot?.Building : this.building; } }
        protected bool ShouldDisplayValue { get { return this.shouldDisplayValue; } }
        /// <summary>
        /// The base value hides effects; subclasses override it with their own rule.
        /// </summary>
        protected virtual bool CanShowEffects { get { return false; } }
        protected bool CanDisplayTraitIfThereIsNoWorker { get { return this.canDisplayTraitIfThereIsNoWorker; } }

        public int MaxEffectToDisplay => this.maxEffectToDisplay;

        protected int ResourceDisplayIndex { get; set; }
        protected int MultipleDisplayIndex {get; set; }
        protected int ServiceDisplayIndex { get; set; }
        protected int TraitDisplayIndex { get; set; }
        protected int RelationDisplayIndex { get; set; }
        protected int StatDisplayIndex { get; set; }
        protected Building building;

        public virtual void ChangeBuilding(Building newBuilding) {
            if (newBuilding == this.building)
                return;
            // The subscription moves from the previous building to the new one, so only the shown
            // building's unlock changes trigger Refresh.
            if (this.Building != null) {
                this.Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged -= this.Refresh;
            }
            this.building = newBuilding;
            if (this.Building != null)
                this.Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged += this.Refresh;
        }

        public virtual void ChangeBuildingSlot(BuildingSlot newBuildingSlot) {
            if (newBuildingSlot == this.BuildingSlot)
                return;
            // Every display in every pool receives the new slot, or null when it is not a worker
            // slot.
            for (int i = 0; i < this.resourceEffectDataDisplays.Length; i++) {
                this.resourceEffectDataDisplays[i].ChangeWorkerSlot(newBuildingSlot != null ? newBuildingSlot as WorkerSlot : null);
            }
            for (int i = 0; i < this.multipleResourceEffectDataDisplays.Length; i++) {
                this.multipleResourceEffectDataDisplays[i].ChangeWorkerSlot(newBuildingSlot != null ? newBuildingSlot as WorkerSlot : null);
            }
            for (int i = 0; i < this.serviceEffectDataDisplays.Length; i++) {
                this.serviceEffectDataDisplays[i].ChangeWorkerSlot(newBuildingSlot != null ? newBuildingSlot as WorkerSlot : null);
            }
            for (int i = 0; i < this.traitEffectDataDisplays.Length; i++) {
                this.traitEffectDataDisplays[i].ChangeWorkerSlot(newBuildingSlot != null ? newBuildingSlot as WorkerSlot : null);
            }
            for (int i = 0; i < this.relationEffectDataDisplays.Length; i++) {
                this.relationEffectDataDisplays[i].ChangeWorkerSlot(newBuildingSlot != null ? newBuildingSlot as WorkerSlot : null);
            }
            for (int i = 0; i < this.statEffectDataDisplays.Length; i++) {
                this.statEffectDataDisplays[i].ChangeWorkerSlot(newBuildingSlot != null ? newBuildingSlot as WorkerSlot : null);
            }
            // Unsubscribing must happen before BuildingSlot is replaced, because it reads the old
            // slot from that property; the new slot is subscribed next and stored last.
            this.ManageUnsubscriptions();
            this.ManageSubscriptions(newBuildingSlot);
            this.BuildingSlot = newBuildingSlot;
        }     

        /// <summary>
        /// Zeroes every counter; subclasses call this first and then fill displays from index zero.
        /// </summary>
        public virtual void Refresh() {          
            this.ResourceDisplayIndex = 0;
            this.ServiceDisplayIndex = 0;
            this.TraitDisplayIndex = 0;
            this.RelationDisplayIndex = 0;
            this.StatDisplayIndex = 0;
            this.MultipleDisplayIndex = 0;
        }
        protected int ComputeAmountOfDisplayedObject() {
            return this.ResourceDisplayIndex + this.MultipleDisplayIndex + this.ServiceDisplayIndex + this.TraitDisplayIndex + this.RelationDisplayIndex + this.StatDisplayIndex;
        }

        protected bool HasTooManyDisplayedObject() {
            // The test is strictly greater, so with the default limit of 2 a new display is still
            // accepted when two are filled and refused only once three are.
            return this.ComputeAmountOfDisplayedObject() > this.MaxEffectToDisplay; 
        }

        protected virtual void ManageSubscriptions(BuildingSlot newBuildingSlot) {
            WorkerSlot workerSlot = newBuildingSlot as WorkerSlot;
            if (workerSlot != null) {
                workerSlot.Building.BuildingUpgrades.Need.OnReduceNeedChanged += this.Refresh;
                workerSlot.OnVillagerChanged += this.OnVillagerChanged;
                // The condition event is subscribed only when the building has conditions, and
                // ManageUnsubscriptions applies the same test when removing it.
                if (workerSlot.Building.BuildingEffects.HasConditions) {
                    workerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += this.Refresh;
                }
            }
        }

        protected virtual void ManageUnsubscriptions() {
            WorkerSlot workerSlot = this.BuildingSlot as WorkerSlot;
            if (workerSlot != null) {
                workerSlot.Building.BuildingUpgrades.Need.OnReduceNeedChanged -= this.Refresh;
                workerSlot.OnVillagerChanged -= this.OnVillagerChanged;
                if (workerSlot.Building.BuildingEffects.HasConditions) {
                    workerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= this.Refresh;
                }
            }
            // The villager stat subscription made in OnVillagerChanged is removed here as well.
            this.UnSubscribeVillagerStatEvent();
        }

        protected bool TryAffectDataDisplay(ProductionEffectData effectData, EffectDataDisplay[] effectDisplays, int index) {
            // Returns false without touching anything when the pool is exhausted or the limit is
            // passed; the caller increments its counter only on true.
            if (index >= effectDisplays.Length || this.HasTooManyDisplayedObject())
                return false;
            effectDisplays[index].gameObject.SetActive(true);
            effectDisplays[index].ChangeProductionEffectData(effectData);
            effectDisplays[index].Refresh();
            // The count is taken before the caller increments its counter, so the first display
            // filled in a refresh receives 0.
            effectDisplays[index].ChangeTooltipDisplayerFollowData(this.ComputeAmountOfDisplayedObject());
            return true;
        }

        protected void UnSubscribeVillagerStatEvent() {
            if (this.villager != null && this.WorkerSlot != null && this.villager.StatsOwner != null) {
                // Looks up the current villager's stat that matches the building's primary skill,
                // the same stat OnVillagerChanged subscribed to.
                var currentVillagerStat = this.villager.StatsOwner.GetStatById(this.WorkerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id);
                if (currentVillagerStat != null) {
                    currentVillagerStat.OnStatChanged -= this.Refresh;
                }
            }

        }

        protected virtual void OnVillagerChanged(Villager newVillager) {
            var ws = this.WorkerSlot;
            // Nothing happens for the same villager or when the group has no worker slot.
            if (newVillager == this.villager  || ws == null)
                return;
            if (this.villager != null) {
                // Refresh moves from the old villager's primary skill stat to the new one's, so
                // only the current worker's skill changes redraw the group.
                var currentVillagerStat = this.villager.StatsOwner.GetStatById(ws.Building.BuildingProfile.BuildingPrimarySkill.Id);
                currentVillagerStat.OnStatChanged -= this.Refresh;
            }
            if(newVillager != null) {
                var currentVillagerStat = newVillager.StatsOwner.GetStatById(ws.Building.BuildingProfile.BuildingPrimarySkill.Id);
                currentVillagerStat.OnStatChanged += this.Refresh;
            }
            this.villager = newVillager;
        }
        protected void OnDestroy() {
            // Removes the slot and stat subscriptions so events raised after this component is
            // destroyed no longer call its Refresh.
            this.ManageUnsubscriptions();
        }
    }
}
