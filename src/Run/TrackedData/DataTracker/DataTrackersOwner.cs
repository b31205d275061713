/*
 * Holds the run's float data trackers, finds them by id, and saves or restores their values. A
 * runtime copy is made with Copy. Init then resets every tracker and closes data registration
 * until the scene loader's OnRunStarted event calls EnableDataRegistration. Trackers read
 * CanRegisterData through TrackedDataManager before they change any value. Serialize writes one
 * entry per tracker, and Deserialize matches saved entries back to trackers by id.
 */
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using System;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TrackedData.DataTracker
{
    [CreateAssetMenu(fileName = "Data Trackers Owner 01", menuName = "Kingdom/Data Tracker/New DataTrackersOwner", order = 0)]
    public class DataTrackersOwner : Owner, ISerializable
    {
        #region Private Fields

        [SerializeField]
        private bool enableLogs = true;
        /// <summary>
        /// GetDataTracker returns the first entry with a given id, so a later entry with the same
        /// id is never found.
        /// </summary>
        [SerializeField]
        private FloatDataTracker[] dataTrackers = default;

        #endregion Private Fields

        #region Properties

        public bool CanRegisterData
        {
            get; protected set;
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// ownerToCopy must be a DataTrackersOwner: the as cast gives null for any other type, and
        /// reading its name on the next lines then throws.
        /// </summary>
        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            DataTrackersOwner dataTrackersOwner = ownerToCopy as DataTrackersOwner;
            this.name = dataTrackersOwner.name + GetInstanceID();
            // Only the array reference is assigned, so the copy and its source share the same
            // FloatDataTracker objects, and Init on the copy resets those shared trackers.
            dataTrackers = dataTrackersOwner.dataTrackers;
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            CanRegisterData = false;
            // Removing the handler before adding it below keeps repeated Init calls from stacking
            // subscriptions; C# ignores removing a handler that is not attached.
            RemoveEnableDataRegistrationListener();

            for (int i = 0; i < dataTrackers.Length; i++)
            {
                dataTrackers[i].Init();
            }

            // Without a SceneLoader no handler is attached, so CanRegisterData stays false and
            // trackers ignore every value change.
            if (TPSingleton<SceneLoader>.Exist())
                TPSingleton<SceneLoader>.Instance.OnRunStarted += EnableDataRegistration;
        }

        public FloatDataTracker GetDataTracker(string id)
        {
            // Array.Find returns null when no tracker has the id, which Deserialize uses to detect
            // saved ids it cannot place.
            return Array.Find(dataTrackers, aDataTracker => aDataTracker.Id == id);
        }

        #endregion Public Methods

        #region Protected methods

        protected void EnableDataRegistration()
        {
            CanRegisterData = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveEnableDataRegistrationListener();
        }

        private void RemoveEnableDataRegistrationListener()
        {
            if (TPSingleton<SceneLoader>.Exist())
                TPSingleton<SceneLoader>.Instance.OnRunStarted -= EnableDataRegistration;
        }

        #endregion Protected methods

        #region ISerializable

        public void Deserialize(ISerializedData serializedData)
        {
            // A null save or one of another type makes the cast null, and nothing changes.
            DataTrackersOwnerSerialized dataTrackersOwnerSaveState = serializedData as DataTrackersOwnerSerialized;

            if (dataTrackersOwnerSaveState != null)
            {
                FloatDataTracker floatDataTracker;
                FloatDataTracker.FloatDataTrackerSerialized[] saveData = dataTrackersOwnerSaveState.StackedDataTrackerSerialized;

                for (int i = 0; i < saveData.Length; i++)
                {
                    // Trackers with no saved entry keep the values Init gave them.
                    floatDataTracker = GetDataTracker(saveData[i].Id);

                    if (floatDataTracker != null)
                    {
                        floatDataTracker.Deserialize(saveData[i]);
                    }
                    else
                    {
                        LogWarning("A saved data tracker with id " + saveData[i].Id + " couldn't be found and loaded !", CLogLevel.INFO, false, false);
                    }
                }
            }
        }

        public ISerializedData Serialize()
        {
            FloatDataTracker.FloatDataTrackerSerialized[] arrayFloatDataTrackerSerialized = new FloatDataTracker.FloatDataTrackerSerialized[dataTrackers.Length];

            for (int i = 0; i < dataTrackers.Length; i++)
            {
                // A subclass whose Serialize returns a different ISerializedData type leaves a
                // null slot here, because of the as cast.
                arrayFloatDataTrackerSerialized[i] = dataTrackers[i].Serialize() as FloatDataTracker.FloatDataTrackerSerialized;
            }

            return new DataTrackersOwnerSerialized()
            {
                StackedDataTrackerSerialized = arrayFloatDataTrackerSerialized
            };
        }


        public class DataTrackersOwnerSerialized : ISerializedData
        {
            public FloatDataTracker.FloatDataTrackerSerialized[] StackedDataTrackerSerialized { get; set; }
        }

        #endregion ISerializable

        #region CLogger

        public override void Log(object message, CLogLevel logLevel = CLogLevel.INFO, bool forcePrintInUnity = false, bool printStackTrace = false)
        {
            // enableLogs only silences calls that go through this override.
            if (enableLogs)
                base.Log(message, logLevel, forcePrintInUnity, printStackTrace);
        }

        #endregion CLogger
    }
}
