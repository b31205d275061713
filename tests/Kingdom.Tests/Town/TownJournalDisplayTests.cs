/*
 * Tests the town journal panel's rows. Entry builds a "recruited" entry for Ada whose text key
 * carries its month and day, and Text gives the text a row should show for it. Row builds the row
 * prefab, and Linked puts a panel on the UI linker. The first two tests drive a single row
 * directly, through ChangeEntry, Ada's names-changed event and the row's destruction. The last
 * builds a journal owner and a panel, adds entries and steps frames, then checks the order of the
 * rows and which ones show a month header.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Town;
using Kingdom.Run.Town.TownJournal;
using Kingdom.Run.Town.TownJournal.Neighbourhood;
using Kingdom.Run.Town.TownJournal.TextLink;
using Kingdom.Run.Town.TownJournal.TownJournalHUD;
using Kingdom.Run.Town.TownJournal.TownJournalHUD.Filter;
using Kingdom.Run.Villager.Identity;
using Kingdom.Tests.Application;
using Kingdom.Tests.Villager;
using TMPro;
using TPLib;
using TPLib.Localization.Fonts;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The town journal panel: a row an entry, newest first, a month header where the month
    /// changes; each row re-rendered when a villager its entry names is renamed.
    /// </summary>
    public class TownJournalDisplayTests : WorldTest
    {
        private readonly TownManager town;
        private readonly Kingdom.Run.Villager.Villager ada = Folk.Villager("Ada");

        public TownJournalDisplayTests()
        {
            TownWorld.Time();
            TownWorld.Loader();
            town = TownWorld.Town();
            // The text formatter has no actors or key words, so the rows' expected texts are made
            // of keys alone.
            AppWorld.Add<TextFormattingManager>("textFormatter", AppWorld.Asset<TextFormatter>("actors", new List<TextFormatterActor>(), "keyWords", new TextFormatterKeyWord[0]));
            // Ada's names point back to her identity; the first test raises the names-changed
            // event on this object.
            ada.Identity.Names = new Names { Identity = ada.Identity };
        }

        /// <summary>"Ada was recruited", dated, its text key naming its date.</summary>
        private TownJournalNeighbourRecruited Entry(int month, int day = 1)
        {
            TownJournalNeighbourRecruited entry = ScriptableObject.CreateInstance<TownJournalNeighbourRecruited>();
            // The key is unique for each date, so the rows' texts tell entries apart; two entries
            // on the same day would share it.
            World.Set(entry, "textKey", $"Journal_{month}_{day}");
            World.Set(entry, "category", World.Set(ScriptableObject.CreateInstance<TownJournalFilter>(), "id", "Neighbourhood"));
            World.Set(entry, "importance", World.Set(ScriptableObject.CreateInstance<TownJournalFilter>(), "id", "Info"));
            World.Set(entry, "villager", ada);
            entry.SetDateTime(new DateTime(1001, month, day));
            return entry;
        }

        /// <summary>
        /// A row's text: the category-and-importance key followed by the entry's own key.
        /// </summary>
        private static string Text(int month, int day = 1) => $"TownJournal_Entry_CategoryAndImportance Journal_{month}_{day}";

        /// <summary>The row prefab: the entry's text and link parser, its month header.</summary>
        private static TownJournalHUDEntry Row() => TownWorld.Loaded<TownJournalHUDEntry>(r =>
        {
            World.Set(r, "entryText", r.gameObject.AddComponent<TextMeshProUGUI>());
            World.Set(r, "textLinkParser", r.gameObject.AddComponent<TownJournalTextLinkParser>());
            // The month header is a child of the row with its own time text, and the row turns it
            // on or off.
            World.Set(r, "separator", TownWorld.Loaded<TownJournalHUDEntrySeparator>(s =>
            {
                s.transform.SetParent(r.transform);
                World.Set(s, "timeText", s.gameObject.AddComponent<TextMeshProUGUI>());
            }));
        });

        /// <summary>
        /// Gives the panel an empty importance colour dictionary, puts it on the UI linker and
        /// returns it as the linker holds it.
        /// </summary>
        private static TownJournalHUD Linked(TownJournalHUD hud) => World.Set(TownWorld.Linker(), "townJournalHUD", World.Set(hud, "importanceColorDictionary", ScriptableObject.CreateInstance<DataColorDictionary>())).TownJournalHUD;

        [Fact]
        public void A_journal_row_shows_its_entry_and_month_and_follows_its_villagers_renaming_across_refreshes()
        {
            GameObject hud = new GameObject("TownJournalHUD");
            // The panel stays inactive so it never wakes; it is linked only so the row can reach
            // it.
            hud.SetActive(false);
            Linked(hud.AddComponent<TownJournalHUD>());
            TownJournalNeighbourRecruited entry = Entry(3);
            TownJournalHUDEntry row = Row();

            // True asks for the month header.
            row.ChangeEntry(entry, true);

            Assert.Equal(Text(3), row.EntryText.text);
            Assert.True(row.Separator.gameObject.activeSelf);
            Assert.Equal("TownJournal_Entry_Separator", World.Get<TextMeshProUGUI>(row.Separator, "timeText").text);

            // The panel refreshes with the same entry on this row, now under a newer one's header.
            row.ChangeEntry(entry, false);
            Assert.False(row.Separator.gameObject.activeSelf);

            // The text is cleared so that only a re-render can bring it back, which shows the row
            // still follows Ada after receiving its entry twice.
            row.EntryText.text = string.Empty;
            Folk.Raise(ada.Identity.Names, "OnVillagerNamesChanged");
            Assert.Equal(Text(3), row.EntryText.text);
        }

        [Fact]
        public void A_row_whose_family_entry_names_no_villager_is_destroyed_without_error()
        {
            GameObject hud = new GameObject("TownJournalHUD");
            hud.SetActive(false);
            Linked(hud.AddComponent<TownJournalHUD>());
            // This entry is given no villager.
            var entry = ScriptableObject.CreateInstance<Kingdom.Run.Town.TownJournal.House.TownJournalHouseMissingSlotForBaby>();
            World.Set(entry, "textKey", "Journal_MissingSlot");
            World.Set(entry, "category", World.Set(ScriptableObject.CreateInstance<TownJournalFilter>(), "id", "House"));
            World.Set(entry, "importance", World.Set(ScriptableObject.CreateInstance<TownJournalFilter>(), "id", "Info"));
            TownJournalHUDEntry row = Row();
            row.ChangeEntry(entry);

            System.IO.TextWriter errors = System.Console.Error;
            System.IO.StringWriter logged = new System.IO.StringWriter();
            // Standard error is captured so that anything logged while the row is destroyed can be
            // checked. The finally block restores it even if the destruction throws.
            System.Console.SetError(logged);
            try
            {
                UnityEngine.Object.DestroyImmediate(row.gameObject);
            }
            finally
            {
                System.Console.SetError(errors);
            }
            Assert.Empty(logged.ToString());
        }

        [Fact]
        public void The_panel_lists_the_entries_newest_first_with_a_header_where_the_month_changes_once_a_frame()
        {
            UILinker linker = TownWorld.Linker();
            GameObject popups = new GameObject("Popups");
            // The popups object stays inactive, so the popups only fill the linker's fields and
            // never wake.
            popups.SetActive(false);
            foreach ((string field, Type type) in new[] { ("castlePopup", typeof(Kingdom.Run.Building.Castle.CastlePopup.CastlePopup)), ("housePopup", typeof(Kingdom.Run.House.HousePopup.HousePopup)),
                ("neighbourhoodPopup", typeof(Kingdom.Run.Neighbourhood.NeighbourhoodPopup.NeighbourhoodPopup)), ("objectivePopup", typeof(Kingdom.Run.Objective.ObjectivePopup.ObjectivePopup)),
                ("tutorialPopup", typeof(Kingdom.Run.Tutorial.TutorialPopup.TutorialPopup)) })
                World.Set(linker, field, popups.AddComponent(type));
            // The journal is built the way the tests build owners: an empty template is copied,
            // the copy is initialised, then it is put on the town.
            TownJournalOwner template = ScriptableObject.CreateInstance<TownJournalOwner>();
            World.Set(template, "refEntriesTemplates", new TownJournalEntry[0]);
            World.Set(template, "textLinkItems", World.Set(ScriptableObject.CreateInstance<ScriptableObjectsJournalTextLinkItems>(), "items", new TownJournalTextLink[0]));
            World.Set(template, "allFiltersData", World.Set(ScriptableObject.CreateInstance<TownJournalAllFilters>(), "allFiltersItems", new TownJournalFilterItems[0]));
            TownJournalOwner journal = ScriptableObject.CreateInstance<TownJournalOwner>();
            journal.Copy(template);
            journal.Init();
            World.Set(town, "<TownJournalOwner>k__BackingField", journal);
            RectTransform rows = new GameObject("Rows").AddComponent<RectTransform>();
            TownWorld.Loaded<TownJournalHUD>(hud =>
            {
                Linked(hud);
                World.Set(hud, "foldablePart", popups.AddComponent<FoldableObject>());
                World.Set(hud, "filtersFoldablePart", popups.AddComponent<FoldableObject>());
                World.Set(hud, "complexFontLocalizedParent", hud.gameObject.AddComponent<ComplexFontLocalizedParent>());
                World.Set(hud, "filtersList", World.Set(new TownJournalHUDFiltersList(), "filters", new TownJournalHUDFilters[0]));
                World.Set(hud, "panelEntryPrefab", Row());
                World.Set(hud, "panelEntriesParent", rows);
            });
            World.Step();
            TownWorld.StartRun();

            journal.AddEntry(Entry(3));
            journal.AddEntry(Entry(3, 20));
            journal.AddEntry(Entry(5));
            // Entries added in the same frame are not shown yet; the rows are built on the next
            // frame.
            Assert.Equal(0, rows.childCount);
            World.Step();

            TownJournalHUDEntry[] Rows() => Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).GetComponent<TownJournalHUDEntry>()).ToArray();
            Assert.Equal(new[] { Text(5), Text(3, 20), Text(3) }, Rows().Select(row => row.EntryText.text));
            // The rows run newest first: 1 May, 20 March, 1 March. Only the first row of each
            // month shows the header.
            Assert.Equal(new[] { true, true, false }, Rows().Select(row => row.Separator.gameObject.activeSelf));

            journal.AddEntry(Entry(5, 2));
            World.Step();

            Assert.Equal(new[] { Text(5, 2), Text(5), Text(3, 20), Text(3) }, Rows().Select(row => row.EntryText.text));
            // 2 May goes on top with the header, and 1 May, now second in its month, loses its
            // header.
            Assert.Equal(new[] { true, false, true, false }, Rows().Select(row => row.Separator.gameObject.activeSelf));
        }
    }
}
