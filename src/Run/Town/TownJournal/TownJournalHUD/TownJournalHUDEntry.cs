/*
 * Displays one journal entry's text and an optional date separator below it. When the entry names
 * villagers, the component subscribes to each villager's rename event, so the text and its name
 * links rebuild after a rename. Those subscriptions move whenever the shown entry changes and are
 * dropped on destroy.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Localisation;
using Kingdom.Run.Villager;
using TPLib.Localization;

using TMPro;
using UnityEngine;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD
{
    public class TownJournalHUDEntry : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] TextMeshProUGUI entryText;
        [SerializeField] TownJournalHUDEntrySeparator separator;
        [SerializeField] TownJournalTextLinkParser textLinkParser;

        public TextMeshProUGUI EntryText
        {
            get => entryText;
        }
        public TownJournalHUDEntrySeparator Separator
        {
            get => separator;
        }

        /// <summary>
        /// The entry currently shown. Null until the first ChangeEntry, and while null RefreshText
        /// leaves the text untouched.
        /// </summary>
        TownJournalEntry entryData;

        #region API

        /// <summary>
        /// Moves the rename subscriptions from the old entry's villagers to the new entry's; an
        /// unchanged entry keeps its own.
        /// </summary>
        public void ChangeEntry(TownJournalEntry journalEntryData, bool displaySeparator = false)
        {
            // We remove the callback from previously linked villager(s)
            if (entryData != null && entryData != journalEntryData)
            {
                // Only entries that expose villagers are unsubscribed; a null list or a null
                // villager is skipped.
                if (entryData is IJournalEntryWithVillager entryWithVillager && entryWithVillager.GetVillagers() != null)
                {
                    foreach (Run.Villager.Villager linkedVillager in entryWithVillager.GetVillagers())
                    {
                        if (linkedVillager != null)
                        {
                            linkedVillager.Identity.Names.OnVillagerNamesChanged -= RefreshOnLocalize;
                        }
                    } 
                }
            }

            // The same entry passed again skips the text refresh and the resubscribe, so no rename
            // handler is ever added twice.
            if (entryData != journalEntryData)
            {
                entryData = journalEntryData;
                // A null new entry still clears the old subscriptions, but Refresh then writes
                // nothing and the old text stays visible.
                Refresh();
                // Force a refresh on the name links after changing the displayed text, else linked villagers would not be parsed
                textLinkParser.CheckAfterTextContentChanged();

                // Subscribes to each non-null villager of the new entry so a later rename calls
                // RefreshOnLocalize.
                if (journalEntryData is IJournalEntryWithVillager entryWithVillager && entryWithVillager.GetVillagers() != null)
                {
                    foreach (Run.Villager.Villager linkedVillager in entryWithVillager.GetVillagers())
                    {
                        if (linkedVillager != null) 
                        {
                            linkedVillager.Identity.Names.OnVillagerNamesChanged += RefreshOnLocalize;
                        }
                    }
                }
            }

            // The separator step runs on every call, even when the entry did not change, so a
            // caller can toggle the separator alone.
            if (displaySeparator)
            {
                separator.ChangeEntry(entryData);
                separator.Show();
            }
            else
            {
                separator.Hide();
            }
        }
        public void Refresh()
        {
            RefreshText();
        }
        /// <summary>
        /// Serves both as the localization refresh and as the rename handler, rebuilding the text
        /// and forcing the link parser to re-scan it.
        /// </summary>
        public void RefreshOnLocalize()
        {
            RefreshText();
            textLinkParser.ForceAfterTextContentChanged();
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        #endregion API
        protected override void RefreshText()
        {
            if (entryData == null)
                return;

            // The entry builds its own text, so renamed villagers appear once this line runs
            // again.
            entryText.text = entryData.GetTextContent();
        }

        #region Mono

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Mirrors the unsubscribe in ChangeEntry, so villagers renamed after this object is
            // destroyed no longer call into it.
            if (entryData != null)
            {
                if (entryData is IJournalEntryWithVillager entryWithVillager && entryWithVillager.GetVillagers() != null)
                {
                    foreach (Run.Villager.Villager linkedVillager in entryWithVillager.GetVillagers())
                    {
                        if (linkedVillager != null)
                        {
                            linkedVillager.Identity.Names.OnVillagerNamesChanged -= RefreshOnLocalize;
                        }
                    }
                }
            }
        }
        #endregion Mono
    }
}
