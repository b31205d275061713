/*
 * Decides whether a journal entry passes the category filter: it passes when at least one active
 * category toggle is switched on and bound to the entry's category Id.
 */
using UnityEngine;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD.Filter
{
    public class TownJournalHUDCategoryFilters : TownJournalHUDFilters
    {
        #region API
        public override bool IsTownJournalFilterMatching(TownJournalEntry journalEntry)
        {
            // Only the first ActiveTogglesNb toggles are checked, since Init binds filters to
            // those indices alone. With no active toggles, or none switched on, the loop ends and
            // every entry is rejected.
            for(int i = 0; i < ActiveTogglesNb; i++)
            {
                if (HudFilterToggles[i].IsMatchingFilter(journalEntry.Category))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion API
    }
}
