/*
 * Checks the town journal, which is copied from a template holding one house-built entry type and
 * limits on both entry count and entry age. Entries are dropped until the scene loader reports
 * that the run has started. After that, entries too old for the age limit go first, and then the
 * oldest go until three remain.
 */
using Kingdom.Run.Town;
using Kingdom.Run.Town.TownJournal;
using Kingdom.Run.Town.TownJournal.House;
using Kingdom.Run.Town.TownJournal.TextLink;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Town
{
    public class TownJournalTests : WorldTest
    {
        [Fact]
        public void The_journal_takes_entries_once_the_run_started_and_drops_the_oldest_beyond_its_limits()
        {
            // The clock gives the journal its current date, and Loader creates the scene loader
            // whose OnRunStarted event StartRun raises.
            TownWorld.Time();
            TownWorld.Loader();
            TownJournalOwner template = ScriptableObject.CreateInstance<TownJournalOwner>();
            World.Set(template, "refEntriesTemplates", new TownJournalEntry[] { World.Set(ScriptableObject.CreateInstance<TownJournalHouseBuilt>(), "id", "HouseBuilt") });
            World.Set(template, "textLinkItems", World.Set(ScriptableObject.CreateInstance<ScriptableObjectsJournalTextLinkItems>(), "items", new TownJournalTextLink[0]));
            World.Set(template, "allFiltersData", World.Set(ScriptableObject.CreateInstance<TownJournalAllFilters>(), "allFiltersItems", new TownJournalFilterItems[0]));
            World.Set(template, "enableMaxEntriesNb", true);
            World.Set(template, "maxEntriesNb", 3);
            World.Set(template, "enableMaxEntriesTime", true);
            TownJournalOwner journal = ScriptableObject.CreateInstance<TownJournalOwner>();
            // The journal used is a copy of the template, initialized only after the copy.
            journal.Copy(template);
            journal.Init();

            void Add(int year, int month)
            {
                TownJournalEntry entry = journal.GetTownJournalEntryReferenceById("HouseBuilt").CreateInstance();
                entry.SetDateTime(new DateTime(year, month, 1));
                journal.AddEntry(entry);
            }

            // This entry is added before StartRun, so it must not be kept.
            Add(1000, 12);
            Assert.Empty(journal.Entries);
            TownWorld.StartRun();
            Add(1000, 1); // more than twelve months old
            Add(1000, 6);
            Add(1000, 9);
            Add(1000, 10);
            Add(1000, 11);

            // January 1000 falls outside the age limit. That leaves June to November, four
            // entries, and the count limit of three then drops June.
            Assert.Equal(new[] { 9, 10, 11 }, journal.Entries.Select(entry => entry.DateTime.Month));
        }
    }
}
