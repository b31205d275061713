/*
 * Accepts a journal entry when any of the first ActiveTogglesNb toggles matches its importance.
 * Toggles beyond that count are ignored, and with zero active toggles no entry matches.
 */
namespace Kingdom.Run.Town.TownJournal.TownJournalHUD.Filter
{
    public class TownJournalHUDImportanceFilters : TownJournalHUDFilters
    {
        public override bool IsTownJournalFilterMatching(TownJournalEntry journalEntry)
        {
            for (int i = 0; i < ActiveTogglesNb; i++)
            {
                if (HudFilterToggles[i].IsMatchingFilter(journalEntry.Importance))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
