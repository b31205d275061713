/*
 * Combines a set of journal filters. An entry matches only when every filter accepts it, so an
 * empty array matches every entry. Init and the listener methods forward to each filter in turn.
 * An action added here is attached to each filter's OnFilterChanged event and should be removed
 * with RemoveRefreshListener.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD.Filter
{
    public class TownJournalHUDFiltersList
    {
        [SerializeField]
        private TownJournalHUDFilters[] filters;

        public virtual bool AreTownJournalFiltersMatching(TownJournalEntry journalEntry)
        {
            // Stops at the first filter that rejects the entry, so later filters are not
            // evaluated.
            for (int i = 0; i < filters.Length; i++)
            {
                if (!filters[i].IsTownJournalFilterMatching(journalEntry))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual void Init()
        {
            for (int i = 0; i < filters.Length; i++)
            {
                filters[i].Init();
            }
        }

        /// <summary>
        /// Subscribes once per filter; adding the same action twice makes it fire twice on each
        /// change.
        /// </summary>
        public void AddRefreshListener(Action action)
        {
            for (int i = 0; i < filters.Length; i++)
            {
                filters[i].OnFilterChanged += action;
            }
        }

        public void RemoveRefreshListener(Action action)
        {
            for (int i = 0; i < filters.Length; i++)
            {
                filters[i].OnFilterChanged -= action;
            }
        }
    }
}
