/*
 * A collection of TownJournalFilter assets built on ScriptableObjectsItems. Init sets every filter
 * back to its default. Serialize writes one record per item, in item order. Deserialize does not
 * match records by position; it looks each one up by id through GetItem. Records for filters that
 * were removed or renamed are therefore skipped, and filters with no saved record keep their Init
 * state.
 */
using Framework.Save;
using Kingdom.Application.Generic.ScriptableData;
using UnityEngine;

namespace Kingdom.Run.Town.TownJournal
{
    [CreateAssetMenu(fileName = "Journal Filter Items", menuName = "Kingdom/Town Journal/New Filter Items", order = 0)]
    public class TownJournalFilterItems : ScriptableObjectsItems<TownJournalFilter>, ISerializable
    {
        public override void Init()
        {
            // The base collection is set up first, and then each filter's enabled state is reset.
            base.Init();

            if (Items != null && Items.Length > 0)
            {
                for (int i = 0; i < Items.Length; i++)
                {
                    Items[i].Init();
                }
            }
        }

        public void Deserialize(ISerializedData serializedData)
        {
            TownJournalFilterItemsSerialized dataSerialized = serializedData as TownJournalFilterItemsSerialized;

            // An empty saved array leaves every filter at the state Init gave it.
            if (dataSerialized.FiltersSerialized.Length > 0)
            {
                foreach (TownJournalFilter.TownJournalFilterSerialized serialized in dataSerialized.FiltersSerialized)
                {
                    TownJournalFilter itemFilter = GetItem(serialized.Id);

                    // Check if the filter still exist or it has changed name.
                    if (itemFilter != null)
                    {
                        itemFilter.Deserialize(serialized);
                    }
                }
            }
        }

        public ISerializedData Serialize()
        {
            // Each slot mirrors Items by index; the loader ignores that order because it matches
            // by id.
            TownJournalFilter.TownJournalFilterSerialized[] filtersSerialized
                = new TownJournalFilter.TownJournalFilterSerialized[Items.Length];

            if (Items != null && Items.Length != 0)
            {
                for (int i = 0; i < Items.Length; i++)
                {
                    filtersSerialized[i] = Items[i].Serialize() as TownJournalFilter.TownJournalFilterSerialized;
                }
            }

            return new TownJournalFilterItemsSerialized
            {
                FiltersSerialized = filtersSerialized
            };
        }
    }
}
