/*
 * Worker slot for an illegal building. It unlocks once the town has enough living villagers, and
 * because it rechecks on every change to the villager list, it also locks again when the count
 * drops. When a worker is assigned, the current gauge progress is stored in illegalGaugeTime, and
 * removing that worker restores it; -1 means nothing is stored. A finished gauge fires the
 * building's production effects and clears the stored value. Service effects are re-applied on
 * worker changes and, for buildings with production conditions, whenever those conditions change.
 */
using System;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Slot;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingIllegal
{
    [Serializable]
    public class BuildingIllegalSlot : WorkerSlot
    {
        public class IllegalSlotSerialized : WorkerSlotSerialized
        {
            public int IllegalGaugeTime { get; set; }
        }

        /// <summary>
        /// Living villagers needed to unlock; with 10, the slot unlocks at the tenth living
        /// villager and locks again if the count falls to 9.
        /// </summary>
        [SerializeField, Range(0, 300)] int villagersNeeded = 10;
        /// <summary>
        /// -1 means no stored gauge progress.
        /// </summary>
        int illegalGaugeTime = -1;

        public int VillagersNeeded => villagersNeeded;

        public BuildingIllegalSlot(Building newBuilding) : base(newBuilding) { }

        public override bool CanUnlock() => TownManager.Instance.VillagerOwner.LivingVillagers.Count >= villagersNeeded;

        public override void ChangeVillager(Villager.Villager newVillager)
        {
            if (Villager == null && newVillager != null)
            {
                // Snapshot taken before base.ChangeVillager, so it holds the progress from before
                // the worker arrived.
                illegalGaugeTime = CurrentGaugeTime;
            }
            // Decided before the base call because Villager changes during that call.
            bool timerNeeedRecover = Villager != null && newVillager == null && illegalGaugeTime != -1;
            base.ChangeVillager(newVillager);
            if (timerNeeedRecover)
            {
                CurrentGaugeTime = illegalGaugeTime;
                // The restored value is announced so gauge listeners see it.
                TriggerOnGaugeTimeChanged();
            }
            // Runs after every worker change and does nothing while the slot is locked.
            ApplyServiceEffect();
        }

        public override void Copy(VillagerSlot refSlot)
        {
            base.Copy(refSlot);
            BuildingIllegalSlot slot = refSlot as BuildingIllegalSlot;
            // The cast assumes refSlot is a BuildingIllegalSlot.
            villagersNeeded = slot.villagersNeeded;
        }

        public override BuildingSlot CreateInstance(Building building) => new BuildingIllegalSlot(building);

        public override void Init()
        {
            base.Init();
            // Lets CheckUnlockSlot lock or unlock the slot as villagers appear or die.
            TownManager.Instance.VillagerOwner.OnVillagerListChanged += CheckUnlockSlot;
            if (Building.BuildingEffects.HasConditions)
            {
                Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += ApplyServiceEffect;
                // On scene restart, CheckOnRestart removes the condition subscription and its own
                // handler.
                SceneLoader.Instance.OnRestart += CheckOnRestart;
            }
        }

        void CheckOnRestart()
        {
            // Removes itself first, so it runs at most once for each Init that subscribed it.
            SceneLoader.Instance.OnRestart -= CheckOnRestart;
            Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= ApplyServiceEffect;
        }

        public override void Unlock()
        {
            base.Unlock();
            // Clears stored progress, then runs the production effects, passing whether no
            // villager is assigned.
            illegalGaugeTime = -1;
            Building.BuildingEffects.TriggerProductionEffects(this, Villager == null);
        }

        /// <summary>
        /// Empty override, so the base check on villager removal does nothing for this slot.
        /// </summary>
        protected override void CheckVillagerRemoved() { }

        protected override void InitGaugeTime()
        {
            // Without production effects, GaugeCompleteTime keeps whatever value it already had.
            if (!Building.BuildingEffects.HasProdEffects) return;
            GaugeCompleteTime = Building.BuildingEffects.ProductionsEffects.GetFinalTimeToProduce(this);
        }

        protected override void TriggerGaugeEffect()
        {
            Building.BuildingEffects.TriggerProductionEffects(this);
            // Reset after the effects so that a later worker removal does not restore a gauge that
            // already finished.
            illegalGaugeTime = -1;
            if (Building.BuildingEffects.HasConditions)
            {
                // Raising the conditions event re-applies service effects through the handler
                // subscribed in Init.
                Building.BuildingEffects.ProductionsEffects.ProductionConditions.TriggerOnCanProduceChanged();
            }
        }

        void CheckUnlockSlot()
        {
            // Both directions are checked on every list change, so the slot follows the villager
            // count up and down.
            if (IsLocked && CanUnlock())
            {
                Unlock();
            }
            else if (IsLocked == false && !CanUnlock())
            {
                Lock();
            }
        }

        void ApplyServiceEffect()
        {
            if (IsLocked) return;
            Building.BuildingEffects.TriggerServiceEffects(this);
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            base.Deserialize(serializedData);
            IllegalSlotSerialized slotData = serializedData as IllegalSlotSerialized;
            // The cast assumes the data is an IllegalSlotSerialized, as written by Serialize
            // below.
            illegalGaugeTime = slotData.IllegalGaugeTime;
        }

        public override ISerializedData Serialize()
        {
            // Fills the base fields itself in the subclass record instead of calling
            // base.Serialize.
            return new IllegalSlotSerialized
            {
                IllegalGaugeTime = illegalGaugeTime,
                IsLocked = IsLocked,
                VillagerId = Villager != null ? Villager.Id : null,
                Gauge = CurrentGaugeTime
            };
        }
    }
}
