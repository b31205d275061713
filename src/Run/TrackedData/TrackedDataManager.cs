/*
 * Owns the run's runtime copies of the data trackers owner and the objectives owner. It creates
 * them from referenced assets and saves or loads both together. Init must run before Serialize or
 * Deserialize, because those use the copies without a null check.
 */
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Objective;
using Kingdom.Run.TrackedData.DataTracker;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TrackedData
{
    public class TrackedDataManager : Manager<TrackedDataManager>, ISerializable
    {
        [SerializeField]
        private DataTrackersOwner refDataTrackersOwner = default;
        [SerializeField]
        private ObjectivesOwner refObjectivesOwner = default;

        public DataTrackersOwner DataTrackersOwner { get; private set; }
        public ObjectivesOwner ObjectivesOwner { get; private set; }

        public void Init(TrackedDataManagerSerialized dataTrackerManagerSave = null)
        {
            // Only the singleton instance initialises, so a second manager does nothing here.
            if (TPSingleton<TrackedDataManager>.Instance != this)
                return;

            // The copy is made once; later Init calls reuse it and only reinitialise it.
            if (DataTrackersOwner == null)
            {
                this.DataTrackersOwner = ScriptableObject.CreateInstance<DataTrackersOwner>();
                this.DataTrackersOwner.Copy(refDataTrackersOwner);
            }

            // With no save, null is passed to each owner's Init.
            this.DataTrackersOwner.Init(dataTrackerManagerSave?.DataTrackersOwnerSerialized);

            if (ObjectivesOwner == null)
            {
                ObjectivesOwner = ScriptableObject.CreateInstance<ObjectivesOwner>();
                ObjectivesOwner.Copy(refObjectivesOwner);
            }

            ObjectivesOwner.Init(dataTrackerManagerSave?.ObjectivesOwnerSerialized);
        }

        #region ISerializable

        public void Deserialize(ISerializedData serializedData)
        {
            // Expects a TrackedDataManagerSerialized; null or any other type makes options null,
            // and the next line then throws.
            TrackedDataManagerSerialized options = serializedData as TrackedDataManagerSerialized;
            DataTrackersOwner.Deserialize(options.DataTrackersOwnerSerialized);
            ObjectivesOwner.Deserialize(options.ObjectivesOwnerSerialized);
        }

        public ISerializedData Serialize()
        {
            return new TrackedDataManagerSerialized()
            {
                DataTrackersOwnerSerialized = DataTrackersOwner.Serialize() as DataTrackersOwner.DataTrackersOwnerSerialized,
                ObjectivesOwnerSerialized = ObjectivesOwner.Serialize() as ObjectivesOwner.ObjectivesOwnerSerialized
            };
        }

        /// <summary>
        /// Groups both owners' saves so the manager stores them as one entry.
        /// </summary>
        public class TrackedDataManagerSerialized : ISerializedData
        {
            public DataTrackersOwner.DataTrackersOwnerSerialized DataTrackersOwnerSerialized { get; set; }
            public ObjectivesOwner.ObjectivesOwnerSerialized ObjectivesOwnerSerialized { get; set; }
        }

        #endregion ISerializable
    }
}
