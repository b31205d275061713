/*
 * Keeps the town journal for a run. It builds live entry templates from the referenced assets,
 * collects the entries added during play, and prunes them by count or by age. Init must run before
 * use: it resets filters and text links, clears entries, rebuilds templates, and blocks AddEntry
 * until SceneLoader raises OnRunStarted. Stackable entries are indexed in DicoEntriesByDateTime
 * alongside the Entries list, and pruning removes from both, starting at the oldest end. Only
 * filter states go through Serialize/Deserialize here; the entries themselves are not part of this
 * save record.
 */
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Kingdom.Run.Town.TownJournal.TextLink;
using System;
using System.Collections.Generic;
using TPLib;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Town.TownJournal
{
    [CreateAssetMenu(fileName = "Town Journal Owner", menuName = "Kingdom/Town Journal/New TownJournalOwner", order = 0)]
    public class TownJournalOwner : Owner, ISerializable
    {
        /// <summary>
        /// Source assets that are only read and cloned; the working copies are kept in
        /// entriesTemplates.
        /// </summary>
        [SerializeField]
        private TownJournalEntry[] refEntriesTemplates;

        [SerializeField]
        private ScriptableObjectsJournalTextLinkItems textLinkItems;

        [SerializeField]
        private bool enableMaxEntriesNb;

        /// <summary>
        /// Upper bound on Entries.Count; it applies only while enableMaxEntriesNb is set.
        /// </summary>
        [SerializeField]
        private int maxEntriesNb = 100;

        [SerializeField]
        private bool enableMaxEntriesTime;

        /// <summary>
        /// Age limit in months; the pruning code counts a month as 30 days.
        /// </summary>
        [SerializeField]
        private int maxEntriesMonthNbToBeRemoved = 12;

        [SerializeField]
        private TownJournalAllFilters allFiltersData;

        /// <summary>
        /// Stays false from Init until OnRunStarted fires; while false, AddEntry and
        /// TriggerOnEntryAdded do nothing.
        /// </summary>
        private bool canAddEntries;

        private Dictionary<string, TownJournalEntry> dicoEntriesTemplates = new(); // The key is the id of an entry
        /// <summary>
        /// Clones of refEntriesTemplates at the same indices. A slot stays null where the reference
        /// asset is null.
        /// </summary>
        private TownJournalEntry[] entriesTemplates;

        /// <summary>
        /// Starts with an empty handler so the event can be raised without a null check.
        /// </summary>
        public event Action OnEntryAdded = () => { };

        /// <summary>
        /// Kept in the order entries were added, oldest first; both pruning passes rely on this and
        /// always cut from index 0.
        /// </summary>
        public List<TownJournalEntry> Entries { get; private set; }

        /// <summary>
        /// Holds only stackable entries, grouped by their exact DateTime.
        /// </summary>
        public Dictionary<DateTime, List<TownJournalEntry>> DicoEntriesByDateTime { get; protected set; } = new();

        public ScriptableObjectsJournalTextLinkItems TextLinkItems => textLinkItems;

        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);
            TownJournalOwner townJournal = ownerToCopy as TownJournalOwner;

            // The instance id is appended so that each copy gets a distinct name.
            name = $"{townJournal.name}{GetInstanceID()}";
            refEntriesTemplates = townJournal.refEntriesTemplates;
            textLinkItems = townJournal.textLinkItems;
            enableMaxEntriesNb = townJournal.enableMaxEntriesNb;
            maxEntriesNb = townJournal.maxEntriesNb;
            enableMaxEntriesTime = townJournal.enableMaxEntriesTime;
            maxEntriesMonthNbToBeRemoved = townJournal.maxEntriesMonthNbToBeRemoved;
            allFiltersData = townJournal.allFiltersData;
        }

        /// <summary>
        /// Unsubscribes before subscribing again, so calling Init more than once leaves only one
        /// SetCanAddEntries handler.
        /// </summary>
        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            if (TPSingleton<SceneLoader>.Exist())
                TPSingleton<SceneLoader>.Instance.OnRunStarted -= SetCanAddEntries;

            // Set all the templates
            allFiltersData.Init();
            TextLinkItems.Init();
            ClearEntries();
            InitEntriesTemplates();
            // Entries added between Init and the start of the run are dropped.
            canAddEntries = false;

            if (TPSingleton<SceneLoader>.Exist())
                TPSingleton<SceneLoader>.Instance.OnRunStarted += SetCanAddEntries;
        }

        /// <summary>
        /// Appends the entry to Entries, and also to the date index if it is stackable, then prunes
        /// and raises OnEntryAdded. The call does nothing before the run starts.
        /// </summary>
        public void AddEntry(TownJournalEntry newEntry)
        {
            if (!canAddEntries)
                return;

            Log($"Town Journal entry added -> {newEntry.name}");
            Entries.Add(newEntry);

            if (newEntry.IsStackable)
            {
                if (DicoEntriesByDateTime.ContainsKey(newEntry.DateTime))
                {
                    DicoEntriesByDateTime[newEntry.DateTime].Add(newEntry);
                }
                else
                {
                    DicoEntriesByDateTime.Add(newEntry.DateTime, new List<TownJournalEntry>() { newEntry });
                }
            }

            // Pruning runs after the add, so the listeners notified next already see the trimmed
            // list.
            CheckRemoveOldEntries();
            OnEntryAdded();
        }

        #region Check Clear History

        /// <summary>
        /// Count pass: with a cap of 100 and 103 entries, the first 3 entries are taken out of both
        /// the date index and the list. Age pass: entries are walked from the oldest, and the walk
        /// stops at the first one younger than the limit. With a 12-month limit, an entry 400 days
        /// old (about 13.3 months) is counted for removal, while one 350 days old (about 11.7
        /// months) stops the scan.
        /// </summary>
        protected void CheckRemoveOldEntries()
        {
            if (enableMaxEntriesNb)
            {
                if (Entries.Count > maxEntriesNb)
                {
                    int entriesToRemove = Entries.Count - maxEntriesNb;

                    for (int i = 0; i < entriesToRemove; i++)
                    {
                        // Non-stackable entries were never indexed by date, so the key check skips
                        // them. A date whose list becomes empty is removed so the dictionary does
                        // not keep empty keys.
                        if (DicoEntriesByDateTime.ContainsKey(Entries[i].DateTime))
                        {
                            DicoEntriesByDateTime[Entries[i].DateTime].Remove(Entries[i]);

                            if (DicoEntriesByDateTime[Entries[i].DateTime].Count == 0)
                                DicoEntriesByDateTime.Remove(Entries[i].DateTime);
                        }
                    }

                    Entries.RemoveRange(0, entriesToRemove);
                }
            }

            if (enableMaxEntriesTime)
            {
                if (Entries.Count > 0)
                {
                    TimeSpan timeDifference;
                    int entriesToRemove = 0;

                    for (int i = 0; i < Entries.Count; i++)
                    {
                        timeDifference = TimeManager.Instance.CurrentDate - Entries[i].DateTime;

                        // Because the loop breaks here, an old entry that sits after a newer one
                        // is not removed in this pass.
                        if (timeDifference.TotalDays / 30f < maxEntriesMonthNbToBeRemoved)
                            break;

                        entriesToRemove++;
                    }

                    if (entriesToRemove > 0)
                    {
                        for (int i = 0; i < entriesToRemove; i++)
                        {
                            if (DicoEntriesByDateTime.ContainsKey(Entries[i].DateTime))
                            {
                                DicoEntriesByDateTime[Entries[i].DateTime].Remove(Entries[i]);

                                if (DicoEntriesByDateTime[Entries[i].DateTime].Count == 0)
                                    DicoEntriesByDateTime.Remove(Entries[i].DateTime);
                            }
                        }

                        Entries.RemoveRange(0, entriesToRemove);
                    }
                }
            }
        }

        #endregion Check Clear History

        #region Entries Templates

        /// <summary>
        /// First tears down the previous clones: each one stops listening and is destroyed, and the
        /// lookup is emptied. Then each reference is cloned with CreateInstance and Copy, and the
        /// clone starts listening. If two templates share an id, the lookup keeps the first, but
        /// both clones still listen.
        /// </summary>
        protected void InitEntriesTemplates()
        {
            if (entriesTemplates != null && entriesTemplates.Length != 0)
            {
                for (int i = 0; i < entriesTemplates.Length; i++)
                {
                    entriesTemplates[i].RemoveListener();
                    Destroy(entriesTemplates[i]);
                }

                Array.Clear(entriesTemplates, 0, entriesTemplates.Length);
            }

            if (dicoEntriesTemplates.Keys.Count > 0)
            {
                dicoEntriesTemplates.Clear();
            }

            TownJournalEntry entryClone = null;
            // The array is recreated at full length so indices line up with refEntriesTemplates,
            // even when null references are skipped.
            entriesTemplates = new TownJournalEntry[refEntriesTemplates.Length];
            for (int i = 0; i < refEntriesTemplates.Length; i++)
            {
                if (refEntriesTemplates[i] == null)
                {
                    LogError($"{base.name} journal entry ({refEntriesTemplates[i]}) is null.");
                    continue;
                }

                entryClone = refEntriesTemplates[i].CreateInstance();
                entryClone.Copy(refEntriesTemplates[i]);
                entryClone.AddListener();

                entriesTemplates[i] = entryClone;

                if (!dicoEntriesTemplates.ContainsKey(entryClone.Id))
                {
                    dicoEntriesTemplates.Add(entryClone.Id, entryClone);
                }

                Log($"Initialized entry template {entryClone.Id}.");
            }
        }

        /// <summary>
        /// Creates the collections if they do not exist yet, or empties them in place. With
        /// triggerEntriesChanged set, it raises OnEntryAdded so that listeners refresh; this path
        /// does not check canAddEntries.
        /// </summary>
        public void ClearEntries(bool triggerEntriesChanged = false)
        {
            if (Entries == null)
            {
                Entries = new List<TownJournalEntry>();
            }
            else
            {
                Entries.Clear();
            }

            if (DicoEntriesByDateTime == null)
            {
                DicoEntriesByDateTime = new Dictionary<DateTime, List<TownJournalEntry>>();
            }
            else
            {
                DicoEntriesByDateTime.Clear();
            }

            if (triggerEntriesChanged)
            {
                OnEntryAdded();
            }
        }

        /// <summary>
        /// Returns the live template clone, not the reference asset. An unknown id logs a warning
        /// and returns null.
        /// </summary>
        public TownJournalEntry GetTownJournalEntryReferenceById(string journalEntryId)
        {
            if (dicoEntriesTemplates.ContainsKey(journalEntryId) == false)
            {
                LogWarning($"There is no entry template found with id: {journalEntryId}");
                return null;
            }

            return dicoEntriesTemplates[journalEntryId];
        }

        /// <summary>
        /// Only stackable entries can be found this way. Returns null when the date has no entries,
        /// and an empty list when the date exists but no entry has the given id.
        /// </summary>
        public List<TownJournalEntry> GetTownJournalEntriesByDateTimeAndId(DateTime dateTime, string entryId)
        {
            if (DicoEntriesByDateTime.ContainsKey(dateTime))
            {
                return DicoEntriesByDateTime[dateTime].FindAll(
                    anEntry => anEntry.Id == entryId);
            }

            return null;
        }

        /// <summary>
        /// Detaches the listeners of every template clone without destroying the clones; a later
        /// Init destroys them as part of its rebuild.
        /// </summary>
        public void RemoveAllEntriesTemplatesListeners()
        {
            for (int i = 0; i < entriesTemplates.Length; i++)
            {
                entriesTemplates[i].RemoveListener();
            }
        }

        #endregion Entries Templates

        public void TriggerOnEntryAdded()
        {
            if (!canAddEntries)
                return;

            OnEntryAdded();
        }

        /// <summary>
        /// Dev console cheat that clears the town's journal through TownManager and notifies
        /// listeners.
        /// </summary>
        [DevConsoleCommand("TownJournalClear", Options = DevConsoleCommandOptions.Cheat)]
        public static void DBG_TownJournalClear()
        {
            TPSingleton<TownManager>.Instance.TownJournalOwner.ClearEntries(true);
        }

        protected void SetCanAddEntries()
        {
            canAddEntries = true;
        }

        /// <summary>
        /// Restores only the filter states; a save without filter data leaves the filters as Init
        /// set them.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            TownJournalOwnerSerialized dataSerialized = serializedData as TownJournalOwnerSerialized;

            if (dataSerialized.AllFiltersSerialized != null)
            {
                allFiltersData.Deserialize(dataSerialized.AllFiltersSerialized);
            }
        }

        public ISerializedData Serialize()
        {
            TownJournalAllFiltersSerialized allFiltersSerialized
                = allFiltersData.Serialize() as TownJournalAllFiltersSerialized;

            return new TownJournalOwnerSerialized
            {
                AllFiltersSerialized = allFiltersSerialized
            };
        }

        /// <summary>
        /// Save record for the journal; it holds the filter state only.
        /// </summary>
        public class TownJournalOwnerSerialized : ISerializedData
        {
            public TownJournalAllFiltersSerialized AllFiltersSerialized { get; set; }
        }
    }
}
