/*
 * Groups several filter collections so the town journal can set up, save and restore them
 * together. Init, Deserialize and Serialize each pass through to every TownJournalFilterItems in
 * array order. The saved data is one array whose i-th record belongs to the i-th group, so the
 * order of allFiltersItems has to stay the same between saving and loading.
 */
using Framework.Save;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Town.TownJournal
{
    [CreateAssetMenu(fileName = "Town Journal All Filters", menuName = "Kingdom/Town Journal/All Filters")]
    public class TownJournalAllFilters : SerializedScriptableObject, ISerializable
    {
        [SerializeField]
        private TownJournalFilterItems[] allFiltersItems;

        public TownJournalFilterItems[] FiltersItems => allFiltersItems;

        public void Init()
        {
            for (int i = 0; i < allFiltersItems.Length; i++)
            {
                allFiltersItems[i].Init();
            }
        }

        /// <summary>
        /// Saved records are matched to groups by position, not by any id, so a reordered
        /// allFiltersItems sends each record to a different group.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            TownJournalAllFiltersSerialized dataSerialized = serializedData as TownJournalAllFiltersSerialized;

            if (dataSerialized.AllFiltersSerialized != null)
            {
                for (int i = 0; i < dataSerialized.AllFiltersSerialized.Length; i++)
                {
                    allFiltersItems[i].Deserialize(dataSerialized.AllFiltersSerialized[i]);
                }
            }
        }

        public ISerializedData Serialize()
        {
            TownJournalFilterItemsSerialized[] allFiltersSerialized
                = new TownJournalFilterItemsSerialized[allFiltersItems.Length];

            if (allFiltersItems != null && allFiltersItems.Length != 0)
            {
                for (int i = 0; i < allFiltersItems.Length; i++)
                {
                    // Each group returns its own save record; the "as" cast leaves a null slot if
                    // a group ever returns some other ISerializedData type.
                    allFiltersSerialized[i] = allFiltersItems[i].Serialize() as TownJournalFilterItemsSerialized;
                }
            }

            return new TownJournalAllFiltersSerialized
            {
                AllFiltersSerialized = allFiltersSerialized
            };
        }
    }
}
