/*
 * In demo builds, caps the run's end date a set number of years after a villager first fills the
 * castle owner slot, and stores that choice in saves. Init subscribes CheckSovereignCrowned to the
 * slot's villager-change event. The first non-null villager makes SetDemoEndDate keep the earlier
 * of the computed date and TimeManager's end date, write it back and unsubscribe. Deserialize
 * either restores a picked date and forces it onto TimeManager or subscribes again, and a scene
 * restart also unsubscribes.
 */
using Framework;
using Framework.Save;
using Framework.Steam;
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using System;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Application.Demo
{
    public class DemoManager : Manager<DemoManager>, ISerializable
    {
        #region Base

        /// <summary>
        /// The flag separates a picked date from the default DateTime that is saved when no date
        /// was picked.
        /// </summary>
        public class DemoManagerSerialized : ISerializedData
        {
            public DateTime DemoEndDate { get; set; }
            public bool DemoEndDateInitialized { get; set; }
        }

        #endregion
        #region Fields & Properties

        [SerializeField] private DemoSettings refDemoSettings = default;

        /// <summary>
        /// False whenever SettingsLinker is absent, so every demo path stays off without it.
        /// </summary>
        public bool DemoEnabled => TPSingleton<SettingsLinker>.Exist() && TPSingleton<SettingsLinker>.Instance.ApplicationVersionConfig.ApplicationType == ApplicationType.Demo;
        public bool HasDemoEndDateBeenPicked { get; protected set; }

        private DateTime demoEndDate;
        /// <summary>
        /// Guards the OnRestart subscription, so repeated Init calls add the handler only once.
        /// </summary>
        private bool hasBeenInitialized;

        #endregion
        #region Methods

        #region Init / Clear

        public void Init(DemoManagerSerialized demoManagerSave = null)
        {
            // Only the live singleton instance does setup; any other copy returns at once.
            if (TPSingleton<DemoManager>.Instance != this)
                return;

            refDemoSettings.Init();
            HasDemoEndDateBeenPicked = false;

            if (!DemoEnabled)
                return;

            // When a save is passed, no trigger is added here; Deserialize subscribes only if the
            // save has no picked date.
            if (demoManagerSave is null)
                RegisterEndDateModificationTrigger();

            if (!hasBeenInitialized)
            {
                hasBeenInitialized = true;
                TPSingleton<SceneLoader>.Instance.OnRestart += UnregisterEndDateModificationTrigger;
            }
        }

        protected override void OnDestroy()
        {
            TPSingleton<SceneLoader>.Instance.OnRestart -= UnregisterEndDateModificationTrigger;
            base.OnDestroy();
        }

        #endregion

        #region Demo End Date Management

        protected void RegisterEndDateModificationTrigger()
        {
            if (!DemoEnabled)
                return;

            if (TPSingleton<TownManager>.Exist())
                TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.OnVillagerChanged += CheckSovereignCrowned;
        }

        protected void CheckSovereignCrowned(Villager villager)
        {
            // A null villager means the slot was emptied, which does not count as a crowning.
            if (villager != null)
            {
                if (DemoEnabled)
                    SetDemoEndDate();
            }
        }

        protected void SetDemoEndDate()
        {
            // Once a date is picked it is never recomputed, even if the slot changes villager
            // again.
            if (HasDemoEndDateBeenPicked)
                return;

            HasDemoEndDateBeenPicked = true;
            // For example, with the setting at 1 and the run ending 5 years away, the end date
            // moves to 1 year from now. With the run ending 6 months away, that existing end date
            // is kept and stored instead.
            demoEndDate = TPSingleton<TimeManager>.Instance.CurrentDate.AddYears(refDemoSettings.MaxYearsNbAfterSovereignCrowned);
            if (demoEndDate < TPSingleton<TimeManager>.Instance.EndDate)
                TPSingleton<TimeManager>.Instance.EndDate = demoEndDate;
            else
                demoEndDate = TPSingleton<TimeManager>.Instance.EndDate;
            Log("Demo end date defined -> " + demoEndDate.ToString("d MMMM yyyy"), CLogLevel.Warning);
            // Removing the handler stops later slot changes from reaching here, and a second
            // removal on restart is a no-op.
            UnregisterEndDateModificationTrigger();
        }

        protected void UnregisterEndDateModificationTrigger() =>
            TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.OnVillagerChanged -= CheckSovereignCrowned;

        #endregion
        #region Save System

        public void Deserialize(ISerializedData serializedData)
        {
            if (!DemoEnabled)
                return;

            DemoManagerSerialized demoManagerSave = serializedData as DemoManagerSerialized;
            HasDemoEndDateBeenPicked = demoManagerSave.DemoEndDateInitialized;
            if (HasDemoEndDateBeenPicked)
            {
                demoEndDate = demoManagerSave.DemoEndDate;
                // When the dates differ, the saved demo date overrides whatever end date
                // TimeManager loaded.
                if (demoEndDate != TPSingleton<TimeManager>.Instance.EndDate)
                {
                    TPSingleton<TimeManager>.Instance.EndDate = demoEndDate;
                    LogWarning("Demo end date not matching with TimeManager, overwriting TimeManager end date !", CLogLevel.Warning, true);
                }
            }
            else
            {
                RegisterEndDateModificationTrigger();
            }
        }

        public ISerializedData Serialize() => new DemoManagerSerialized() { DemoEndDate = demoEndDate, DemoEndDateInitialized = HasDemoEndDateBeenPicked };

        #endregion
        #endregion
    }
}
