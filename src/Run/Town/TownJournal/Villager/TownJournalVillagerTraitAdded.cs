/*
 * Journals traits added to villagers and groups villagers who gained the same set of traits on the
 * same date into one entry. The asset from the menu is a template subscribed to a static event. On
 * each event from an initialized villager, it searches the entries stored for the current date
 * under this Id. If one has a matching trait set, the villager is appended and the journal's
 * entry-added notice is raised. Otherwise a new instance is copied from the template, dated and
 * filled with the traits, source and a one-villager list. Text lists linked villager names, the
 * localized trait names and an optional source symbol.
 */
using System.Collections.Generic;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Run.Timing;
using Kingdom.Run.Town.TownJournal.TextLink;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using System.Text;

namespace Kingdom.Run.Town.TownJournal.Villager
{
    [CreateAssetMenu(fileName = "Villager Trait Added", menuName = "Kingdom/Town Journal/Villager/Trait Added")]

    public class TownJournalVillagerTraitAdded : TownJournalEntry, IJournalEntryWithVillager
    {
        #region Private
        /// <summary>
        /// This is set only on new entries. A stacked event's source is not kept, so an entry shows
        /// the source of its first event.
        /// </summary>
        private TraitSource traitSource;
        #endregion

        [SerializeField]
        private string villagerPluralTextKey;
        [SerializeField]
        private TownJournalCharacterSheetTextLink villagerTextLink;
        [SerializeField]
        private string traitSourceFormat;

        /// <summary>
        /// This lets a trait source raise or lower the entry's filter importance. Without a source,
        /// or with the override flag off, the base importance applies.
        /// </summary>
        public override TownJournalFilter Importance
        {
            get
            {
                if (traitSource == null || traitSource.OverrideTownJournalImportance == false)
                    return base.Importance;

                return traitSource.OverriddenTownJournalImportance;
            }
        }

        public Kingdom.Run.Villager.Trait.Trait[] Traits { get; protected set; }
        public List<Kingdom.Run.Villager.Villager> Villagers { get; protected set; }
        /// <summary>
        /// True allows same-day events with matching trait sets to share one entry.
        /// </summary>
        public override bool IsStackable { get { return true; } }

        public override void AddListener()
        {
            TraitsOwner.OnTraitAdded += CreateJournalEntry;
        }

        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            TownJournalVillagerTraitAdded specificEntry = entry as TownJournalVillagerTraitAdded;
            villagerPluralTextKey = specificEntry.villagerPluralTextKey;
            // These three serialized settings are copied so new instances format text like the
            // template. Traits, villagers and source are set per event.
            this.villagerTextLink = specificEntry.villagerTextLink;
            this.traitSourceFormat = specificEntry.traitSourceFormat;
        }

        public override void RemoveListener()
        {
            TraitsOwner.OnTraitAdded -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerTraitAdded>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Trait.Trait[] traits, Kingdom.Run.Villager.Villager villager, TraitSource traitSource)
        {
            // Events for villagers that are not yet initialized are dropped, so no entry is made
            // for them.
            if (!villager.IsInitialized)
                return;

            // Only entries with the current date and this template's Id are candidates for
            // stacking.
            List<TownJournalEntry> entries = TPSingleton<TownManager>.Instance.TownJournalOwner.GetTownJournalEntriesByDateTimeAndId(TPSingleton<TimeManager>.Instance.CurrentDate, Id);
            if (entries != null && entries.Count > 0)
            {
                TownJournalVillagerTraitAdded specificEntry;
                for (int i = 0; i < entries.Count; i++)
                {
                    specificEntry = entries[i] as TownJournalVillagerTraitAdded;
                    // Matching ignores order. For example, traits [A, B] match an entry holding
                    // [B, A], while [A, B] and [A, C] do not match.
                    if (CheckAreSameTraits(specificEntry.Traits, traits))
                    {
                        // The villager is appended to the shared list, and TriggerOnEntryAdded
                        // stands in for AddEntry since no new entry exists.
                        specificEntry.Villagers.Add(villager);
                        TPSingleton<TownManager>.Instance.TownJournalOwner.TriggerOnEntryAdded();
                        return;
                    }
                }
            }

            TownJournalVillagerTraitAdded entry = CreateInstance() as TownJournalVillagerTraitAdded;
            entry.Copy(this);
            entry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);

            entry.Traits = traits;
            entry.traitSource = traitSource;
            // A new list with just this villager is created, so that later stacking appends to
            // this entry alone.
            entry.Villagers = new List<Kingdom.Run.Villager.Villager> { villager };

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(entry);
        }

        /// <summary>
        /// The sets count as the same when their lengths are equal and each Id in the first array
        /// appears somewhere in the second. A length mismatch returns false at once.
        /// </summary>
        protected bool CheckAreSameTraits(Kingdom.Run.Villager.Trait.Trait[] traitsToCheck, Kingdom.Run.Villager.Trait.Trait[] currentEntryTraits)
        {
            if (traitsToCheck.Length == currentEntryTraits.Length)
            {
                for (int i = 0; i < traitsToCheck.Length; i++)
                {
                    bool hasTrait = false;
                    for (int j = 0; j < currentEntryTraits.Length; j++)
                    {
                        if (traitsToCheck[i].Id == currentEntryTraits[j].Id)
                            hasTrait = true;
                    }

                    if (!hasTrait)
                        return false;
                }

                return true;
            }
            else
                return false;
        }

        protected override string GetLocalizedTextContent()
        {
            StringBuilder villagerNames = new StringBuilder();
            string delimiter = ", ";
            if (Villagers.Count > 0)
            {
                string villagerName;
                for (int i = 0; i < Villagers.Count; i++)
                {
                    // Each villager name becomes a text link built from the serialized link's
                    // action Id. It carries the villager Id and full name and is colored with the
                    // importance color.
                    villagerName = TownJournalTextLink.Format(TownJournalTextLink.GetTextLinkFormat(villagerTextLink.ActionId), ImportanceColorHex, Villagers[i].Id, Villagers[i].Identity.FullName);
                    villagerNames.Append(villagerName + delimiter);
                }

                // Removing the trailing ", " runs only when something was appended, because an
                // empty builder would give a negative index.
                villagerNames.Remove(villagerNames.Length - delimiter.Length, delimiter.Length);
            }

            StringBuilder traitNames = new StringBuilder();
            delimiter = ", ";
            if (Traits.Length > 0)
            {
                for (int i = 0; i < Traits.Length; i++)
                {
                    traitNames.Append(Localizer.Get(Traits[i].NameLocaKey) + delimiter);
                }

                traitNames.Remove(traitNames.Length - delimiter.Length, delimiter.Length);
            }

            string symbol = string.Empty;
            // With no trait source, the symbol stays empty and the text gets an empty last
            // argument.
            if (traitSource != null)
                symbol = string.Format(traitSourceFormat, traitSource.GetLocalizedText(TextLinkNotColoredColor));

            string text;
            // Exactly one villager uses TextKey. Two or more use villagerPluralTextKey, with the
            // same argument order of color, names, traits, symbol.
            if (Villagers.Count == 1)
                text = Localizer.Format(TextKey, ImportanceColorHex, villagerNames, traitNames, symbol);
            else
                text = Localizer.Format(villagerPluralTextKey, ImportanceColorHex, villagerNames, traitNames, symbol);

            return text;
        }

        public Kingdom.Run.Villager.Villager[] GetVillagers()
        {
            // This returns a new array, so callers see the villagers as they were at call time
            // even if stacking adds more later.
            return Villagers.ToArray();
        }
    }
}
