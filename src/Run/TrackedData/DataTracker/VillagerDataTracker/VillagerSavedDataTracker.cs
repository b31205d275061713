/*
 * Base for trackers that remember which villager ids they have already counted. It keeps a set of
 * ids beside the float value and clears the set on Reset. It saves and loads both together through
 * VillagerSavedDataTrackerSerialized, so a reload does not count a villager a second time.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Save;

namespace Kingdom.Run.TrackedData.DataTracker.VillagerDataTracker
{
    public abstract class VillagerSavedDataTracker : FloatDataTracker
    {
        /// <summary>
        /// Save record that adds the list of villager ids to the base tracker fields.
        /// </summary>
        public class VillagerSavedDataTrackerSerialized : FloatDataTrackerSerialized
        {
            public string[] SavedVillagersIds { get; set; }
        }

        /// <summary>
        /// Set of counted villager ids; duplicates collapse, so it records membership rather than a
        /// count.
        /// </summary>
        private HashSet<string> registeredVillagers = new HashSet<string>();

        protected override void Reset()
        {
            base.Reset();
            registeredVillagers.Clear();
        }

        protected bool IsVillagerRegistered(string villagerId)
        {
            return registeredVillagers.Contains(villagerId);
        }

        protected void RegisterVillager(string villagerId)
        {
            // The guard makes registering an id twice a no-op; HashSet.Add would also ignore the
            // duplicate.
            if (!IsVillagerRegistered(villagerId))
            {
                registeredVillagers.Add(villagerId);
            }
        }

        protected void UnregisterVillager(string villagerId)
        {
            if (IsVillagerRegistered(villagerId))
            {
                registeredVillagers.Remove(villagerId);
            }
        }

        public override ISerializedData Serialize()
        {
            // Writes the id set as an array, in whatever order the HashSet enumerates it.
            return new VillagerSavedDataTrackerSerialized
            {
                Id = Id,
                CurrentValue = CurrentValue,
                SavedVillagersIds = registeredVillagers.ToArray()
            };
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            // Data is applied only when it is this record type and its Id matches this tracker. A
            // record for another tracker, or of another type, leaves both the value and the id set
            // unchanged.
            if (serializedData is VillagerSavedDataTrackerSerialized realData && realData.Id == Id)
            {
                CurrentValue = realData.CurrentValue;
                // Replaces the set with a new one built from the saved ids rather than merging
                // into the current set.
                registeredVillagers = new HashSet<string>(realData.SavedVillagersIds);
            }
        }
    }
}
