/*
 * Owns the runtime MetaUnlock object and connects it to the save system. Init must run first,
 * because Serialize and Deserialize both dereference the MetaUnlock property, which stays null
 * until then. Those two methods wrap and unwrap its serialized form in
 * MetaUnlockManagerSerialized.
 */
using Framework;
using Framework.Save;
using UnityEngine;

namespace Kingdom.Application.MetaUnlock
{
    public class MetaUnlockManager : Manager<MetaUnlockManager>, ISerializable
    {
        public MetaUnlock MetaUnlock { get; private set; }

        /// <summary>
        /// Inspector-assigned asset. Init passes it to Copy on a freshly created instance, and the
        /// property exposes that instance, not this asset.
        /// </summary>
        [SerializeField] private MetaUnlock metaUnlock;

        public void Init(MetaUnlockManagerSerialized metaUnlockManagerSave = null)
        {
            // Only the registered singleton instance builds the MetaUnlock; any other copy leaves
            // its property null.
            if (MetaUnlockManager.Instance != this)
            {
                return;
            }

            MetaUnlock = ScriptableObject.CreateInstance<MetaUnlock>();
            MetaUnlock.Copy(metaUnlock);
            // When no save is passed, the ?. operator hands Init a null serialized state.
            MetaUnlock.Init(metaUnlockManagerSave?.MetaUnlockSerialized);
        }

        public void Deserialize(ISerializedData serializedData)
        {
            MetaUnlockManagerSerialized mums = serializedData as MetaUnlockManagerSerialized;
            MetaUnlock.Deserialize(mums.MetaUnlockSerialized);
        }

        public ISerializedData Serialize()
        {
            MetaUnlockManagerSerialized mums = new MetaUnlockManagerSerialized();
            mums.MetaUnlockSerialized = MetaUnlock.Serialize() as MetaUnlock.MetaUnlockSerialized;
            return mums;
        }

        public class MetaUnlockManagerSerialized : ISerializedData
        {
            public MetaUnlock.MetaUnlockSerialized MetaUnlockSerialized { get; set; }
        }
    }
}
