/*
 * Save record holding the state of every filter in one TownJournalFilterItems group.
 */
using Framework.Save;

namespace Kingdom.Run.Town.TownJournal
{
    public class TownJournalFilterItemsSerialized : ISerializedData
    {
        public TownJournalFilter.TownJournalFilterSerialized[] FiltersSerialized { get; set; }
    }
}
