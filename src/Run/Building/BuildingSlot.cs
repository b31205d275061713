/*
 * Base for a villager slot inside a building that, besides holding a villager, runs a day-based
 * gauge: once initialised it advances with TimeManager's day events and, when full, fires a
 * subclass-defined effect. ChangeVillager keeps the villager's own work link in step with the
 * slot, resets the gauge on every change and raises static add and remove events; subclasses shape
 * that flow through the CanReplace...Work hooks and CheckVillagerRemoved. Init subscribes to the
 * day and restart events and UnsubscribeOnRestart removes both, so overrides of either should call
 * base. Gauge progress is restored from BuildingSlotSerialized.Gauge.
 */
using System;
using Framework.Save;
using TPLib;
using Kingdom.Application.Generic;
using Kingdom.Run.House;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Work;
using UnityEngine;

namespace Kingdom.Run.Building
{
    [Serializable]
    public abstract class BuildingSlot : UnlockableVillagerSlot, ISerializable
    {

        public static event Action<BuildingSlot, Villager.Villager> OnVillagerAddedToBuildingSlot = (a, b) => { };
        public static event Action<BuildingSlot, Villager.Villager> OnVillagerRemovedFromBuildingSlot = (a, b) => { };
        public static event Action<Building> OnBuildingSlotUnlocked = a => { };

        public event Action OnGaugeCompleted = () => { };
        public event Action<float> OnGaugeTimeChanged = a => { };

        [SerializeField] private bool hasGauge = true;


        public Building Building { get; private set; }

        public int CurrentGaugeTime { get; protected set; }
        public int GaugeCompleteTime { get; protected set; }
        public bool HasGauge => this.hasGauge;
        /// <summary>
        /// Holds the id of a villager who was removed while dead or exiled; any other change resets
        /// it to empty.
        /// </summary>
        public string LastVillagerId { get; set; }
        public virtual Work LinkedWork => this.Building.BuildingProfile.LinkedWork;


        public BuildingSlot(Building newBuilding)
        {
            this.Building = newBuilding;
            this.LastVillagerId = string.Empty;
        }

        protected override bool CanBeDiscounted => true;


        /// <summary>
        /// A villager may leave freely unless the building is ILiveable and reports it cannot be
        /// moved out of.
        /// </summary>
        public virtual bool CanFreelyQuit()
        {
            return !(Building is ILiveable) || (Building as ILiveable).CanMoveOut();
        }

        public virtual bool CanReplace()
        {
            return (Villager == null) || this.CanFreelyQuit();
        }

        public virtual bool CanReplaceNewVillagerWork(Villager.Villager newVillager)
        {
            return true;
        }

        public virtual bool CanReplaceOldVillagerWork(Villager.Villager oldVillager)
        {
            return true;
        }

        public override void ChangeVillager(Villager.Villager newVillager)
        {
            // Reassigning the same villager, including null over an empty slot, is a no-op, so no
            // events fire.
            if (newVillager == Villager)
                return;

            bool hadVillager = Villager != null;
            Villager.Villager oldVillager = Villager;

            if (newVillager != null)
            {
                // The newcomer is first taken out of whatever building slot they hold, so one
                // villager does not sit in two slots; subclasses can veto this per villager.
                if (CanReplaceNewVillagerWork(newVillager))
                    newVillager.BuildingSlot?.ChangeVillager(null);

                LastVillagerId = string.Empty;
            }
            else if (Villager != null && Villager.IsDead || Villager != null && Villager.IsExiled)
                LastVillagerId = Villager.Id;
            else
                LastVillagerId = string.Empty;

            // The outgoing villager's work is cleared before the swap and the newcomer gets this
            // slot as work after it, because Villager refers to the new occupant once
            // base.ChangeVillager has run.
            if (CanReplaceOldVillagerWork(Villager))
                Villager?.ChangeWork(null);

            base.ChangeVillager(newVillager);

            if (CanReplaceNewVillagerWork(Villager))
                Villager?.ChangeWork(this);

            // Any change of occupant restarts the gauge from zero with a freshly read completion
            // time.
            this.InitAllGaugesCurrentTime();
            this.InitAllGaugesTime();
            this.TriggerOnGaugeTimeChanged();

            // Only a change from occupied to empty runs CheckVillagerRemoved; a direct swap does
            // not.
            if (hadVillager && Villager == null)
                this.CheckVillagerRemoved();

            // Static events fire last, after the slot and both villagers' work are already
            // updated.
            if (oldVillager != null)
                OnVillagerRemovedFromBuildingSlot.Invoke(this, oldVillager);
            if (newVillager != null)
                OnVillagerAddedToBuildingSlot.Invoke(this, newVillager);
        }

        public override void Copy(VillagerSlot refSlot)
        {
            base.Copy(refSlot);

            BuildingSlot buildingSlot = refSlot as BuildingSlot;
            // refSlot must be a BuildingSlot, as the cast result is dereferenced directly.
            hasGauge = buildingSlot.hasGauge;
        }

        public abstract BuildingSlot CreateInstance(Building building);

        public string GetLocalizedWorkName()
        {
            return LinkedWork.GetLocalizedWorkName();
        }

        public override void Init()
        {
            base.Init();

            this.InitAllGaugesCurrentTime();
            this.TriggerOnGaugeTimeChanged();

            TimeManager.Instance.OnAmountOfDaysPassed += this.UpdateAllGaugesTime;
            SceneLoader.Instance.OnRestart += this.UnsubscribeOnRestart;
        }

        public override void Lock()
        {
            base.Lock();

            // Log lines include the slot's index within the building's BuildingSlots array.
            TownManager.Instance.BuildingOwner.Log($"Lock the {this.Building.Id} slot {Array.IndexOf(this.Building.BuildingSlots, (BuildingSlot)this)}.");
        }

        public override bool TryUnlock(bool forceUnlock = false)
        {
            TownManager.Instance.BuildingOwner.Log($"Try unlocking the {this.Building.Id} slot {Array.IndexOf(this.Building.BuildingSlots, (BuildingSlot)this)}.");

            bool result = base.TryUnlock(forceUnlock);

            if (!result)
                TownManager.Instance.BuildingOwner.Log($"Failed to unlock the {this.Building.Id} slot {Array.IndexOf(this.Building.BuildingSlots, (BuildingSlot)this)}.");

            return result;
        }

        public override void Unlock()
        {
            base.Unlock();

            // Unlocking re-reads the completion time but keeps current progress; the static event
            // fires before the building's own notification.
            this.InitAllGaugesTime();

            TownManager.Instance.BuildingOwner.Log($"Unlock the {this.Building.Id} slot {Array.IndexOf(this.Building.BuildingSlots, (BuildingSlot)this)}.");

            OnBuildingSlotUnlocked.Invoke(this.Building);
            this.Building.TriggerOnSlotLockedChanged();
        }


        public virtual bool CanFillGauge()
        {
            // No occupant is required here; subclasses add their own conditions.
            return this.Building.IsBuilt && this.HasGauge && !this.IsLocked;
        }

        protected abstract void TriggerGaugeEffect();

        protected virtual void CheckVillagerRemoved()
        {
        }

        protected virtual void InitAllGaugesTime()
        {
            this.InitGaugeTime();
        }

        protected virtual void InitAllGaugesCurrentTime()
        {
            this.CurrentGaugeTime = 0;
        }

        protected virtual void InitGaugeTime()
        {
            // Reads the production base time when the building has production effects, otherwise a
            // fixed 666.
            this.GaugeCompleteTime = this.Building.BuildingEffects.HasProdEffects ? this.Building.BuildingEffects.ProductionsEffects.BaseTime : 666;
        }

        protected void TriggerOnGaugeTimeChanged()
        {
            this.OnGaugeTimeChanged.Invoke(this.CurrentGaugeTime);
        }

        protected virtual void UnsubscribeOnRestart()
        {
            TimeManager.Instance.OnAmountOfDaysPassed -= this.UpdateAllGaugesTime;
            SceneLoader.Instance.OnRestart -= this.UnsubscribeOnRestart;
        }

        protected virtual void UpdateAllGaugesTime(int daysPassed)
        {
            this.UpdateGaugeToday(daysPassed);
        }

        protected virtual void UpdateGaugeToday(int daysPassed)
        {
            // The gauge is frozen while the building is unbuilt, the slot has no gauge or it is
            // locked; days passed meanwhile are not stored.
            if (!this.CanFillGauge())
                return;

            // Example: complete time 5, current 3, 4 days pass: 7 reaches 5, the effect fires and
            // 2 days carry over. At most one completion happens per call, so a carry-over still at
            // or above the new complete time waits for the next call.
            this.CurrentGaugeTime += daysPassed;
            if (this.CurrentGaugeTime >= this.GaugeCompleteTime)
            {
                this.TriggerGaugeEffect();

                this.CurrentGaugeTime -= this.GaugeCompleteTime;
                // The complete time is re-read after the effect, so the next cycle uses the
                // production base time as it stands then.
                this.InitGaugeTime();

                this.Villager?.CheckAspirationLevelUp();

                this.OnGaugeCompleted.Invoke();
            }

            this.TriggerOnGaugeTimeChanged();
        }


        public abstract class BuildingSlotSerialized : UnlockableSlotSerialized
        {
            public int Gauge { get; set; }
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            // Base state is restored first; the data must be a BuildingSlotSerialized, as the cast
            // result is used directly.
            base.Deserialize(serializedData);

            var bSerialized = serializedData as BuildingSlotSerialized;
            this.CurrentGaugeTime = bSerialized.Gauge;
        }
    }
}
