/*
 * Save record holding one filter-group record per entry of TownJournalAllFilters, in the same
 * order.
 */
using Framework.Save;

namespace Kingdom.Run.Town.TownJournal
{
    public class TownJournalAllFiltersSerialized : ISerializedData
    {
        public TownJournalFilterItemsSerialized[] AllFiltersSerialized { get; set; }
    }
}
