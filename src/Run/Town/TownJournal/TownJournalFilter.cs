/*
 * A single town journal filter asset with an id, a text key and a runtime on/off state. Init sets
 * the state back to the inspector default. Serialize writes the id and the state. Deserialize
 * applies a saved state only when the saved id matches this filter's id. The nested class is the
 * save record used for this.
 */
using Framework.Save;
using Kingdom.Application.Generic.ScriptableData;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Town.TownJournal
{
    [CreateAssetMenu(fileName = "Town Journal Filter", menuName = "Kingdom/Town Journal/Journal Filter")]
    public class TownJournalFilter : SerializedScriptableObject, ISerializable, IIdentifiableScriptableObject
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private string textKey;

        [SerializeField]
        private bool filterEnabledOnStart = true;

        public string Id => id;

        public string TextKey => textKey;

        public bool FilterEnabledOnStart => filterEnabledOnStart;

        /// <summary>
        /// Runtime state, separate from the serialized default; it is reset in Init and restored in
        /// Deserialize.
        /// </summary>
        public bool FilterEnabled { get; set; }

        #region [ IIdentifiableScriptableObject ] -------------

        /// <summary>
        /// The IIdentifiableScriptableObject identifier is the same id that is used to match save
        /// records.
        /// </summary>
        public string IdentifierId => id;

        public bool IdentifierIdVisible => false;

        #endregion [ IIdentifiableScriptableObject ] ----------

        public virtual void Init()
        {
            FilterEnabled = FilterEnabledOnStart;
        }

        public virtual void Deserialize(ISerializedData serializedData)
        {
            var dataSerialized = serializedData as TownJournalFilterSerialized;

            // If the record's id does not match, it is ignored and the current state, usually the
            // Init default, is kept.
            if (Id == dataSerialized.Id)
            {
                FilterEnabled = dataSerialized.FilterEnabled;
            }
        }

        public virtual ISerializedData Serialize()
        {
            return new TownJournalFilterSerialized { Id = Id, FilterEnabled = FilterEnabled };
        }

        public class TownJournalFilterSerialized : ISerializedData
        {
            public string Id { get; set; }

            public bool FilterEnabled { get; set; }
        }
    }
}
