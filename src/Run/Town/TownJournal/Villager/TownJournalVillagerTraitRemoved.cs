/*
 * Adds journal entries for trait removals, merging removals of the same trait on the same date
 * into one entry that lists every affected villager. The template listens to
 * TraitsOwner.OnTraitRemoved. On each event it fetches the journal entries that carry today's date
 * and this entry's Id. If one of them already records the same trait id, the villager is added to
 * that entry's list and the journal's entry-added notification is raised; otherwise a dated copy
 * is created with a one-villager list. The text links each villager's name to their character
 * sheet and picks the singular or plural text key by list size. A trait source can append text and
 * override the importance.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using System.Collections.Generic;
    using System.Text;
    
    using TPLib.Localization;

    using UnityEngine;
    
    using TraitOwner = Run.Villager.Trait.TraitsOwner;
    using Trait = Run.Villager.Trait.Trait;
    using TraitSource = Run.Villager.TraitSource.TraitSource;
    using Run.Villager;
    using Application.Localisation;
    using TextLink;

    [CreateAssetMenu(fileName = "Villager Trait Removed", menuName = "Kingdom/Town Journal/Villager/Trait Removed", order = 0)]
    public class TownJournalVillagerTraitRemoved : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Used instead of TextKey whenever the list holds more than one villager.
        /// </summary>
        [SerializeField] private string villagerPluralTextKey;
        /// <summary>
        /// Its ActionId is written into each villager's name link, so clicks route to the character
        /// sheet link.
        /// </summary>
        [SerializeField] private TownJournalCharacterSheetTextLink villagerTextLink;
        /// <summary>
        /// Format string whose {0} receives the trait source's localised text.
        /// </summary>
        [SerializeField] private string traitSourceFormat;

        /// <summary>
        /// With a source that overrides importance, the source's importance is used; with no
        /// source, or a source that does not override, the base importance applies.
        /// </summary>
        public override TownJournalFilter Importance => (traitSource == null || !traitSource.OverrideTownJournalImportance) ? base.Importance : traitSource.OverriddenTownJournalImportance;

        public override bool IsStackable => true;

        public Trait Trait { get; protected set; }
        public List<Villager> Villagers { get; protected set; }

        public override void AddListener()
        {
            Kingdom.Run.Villager.Trait.TraitsOwner.OnTraitRemoved += CreateJournalEntry;
        }

        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            var newEntry = entry as TownJournalVillagerTraitRemoved;
            villagerPluralTextKey = newEntry.villagerPluralTextKey;
            villagerTextLink = newEntry.villagerTextLink;
            traitSourceFormat = newEntry.traitSourceFormat;
        }

        /// <summary>
        /// Null for removals without a source; the entry then has no source text and uses the base
        /// importance.
        /// </summary>
        TraitSource traitSource;

        public override void RemoveListener()
        {
            Kingdom.Run.Villager.Trait.TraitsOwner.OnTraitRemoved -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return CreateInstance<TownJournalVillagerTraitRemoved>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Trait.Trait trait, Kingdom.Run.Villager.Villager villager, TraitSource traitSource)
        {
            // Looks up entries dated today under this entry's Id, which are the candidates for
            // merging.
            List<TownJournalEntry> journalEntries = TPLib.TPSingleton<TownManager>.Instance.TownJournalOwner.GetTownJournalEntriesByDateTimeAndId(TPLib.TPSingleton<Kingdom.Run.Timing.TimeManager>.Instance.CurrentDate, Id);

            if (journalEntries != null && journalEntries.Count > 0)
            {
                TownJournalVillagerTraitRemoved journalVillagerTraitRemoved;
                for (int i = 0;i < journalEntries.Count;i++)
                {
                    journalVillagerTraitRemoved = journalEntries[i] as TownJournalVillagerTraitRemoved;
                    // Merging is keyed on the trait id alone, so a merged entry keeps the trait
                    // source of the first removal.
                    if (journalVillagerTraitRemoved.Trait.Id == trait.Id)
                    {
                        journalVillagerTraitRemoved.Villagers.Add(villager);

                        // AddEntry is not called on this path, so the entry-added event is raised
                        // directly to let subscribers know the entry changed.
                        TPLib.TPSingleton<TownManager>.Instance.TownJournalOwner.TriggerOnEntryAdded();

                        return;
                    }
                }
            }

            var townJournalVillagerTraitRemoved = CreateInstance() as TownJournalVillagerTraitRemoved;
            townJournalVillagerTraitRemoved.Copy(this);
            townJournalVillagerTraitRemoved.SetDateTime(TPLib.TPSingleton<Kingdom.Run.Timing.TimeManager>.Instance.CurrentDate);
            townJournalVillagerTraitRemoved.Trait = trait;
            townJournalVillagerTraitRemoved.traitSource = traitSource;
            townJournalVillagerTraitRemoved.Villagers = new List<Villager>() { villager };

            TPLib.TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(townJournalVillagerTraitRemoved);
        }

        protected override string GetLocalizedTextContent()
        {
            StringBuilder villagerStringBuilder = new StringBuilder();

            string villagerTextLinkText;
            string formatSeparator = ", ";
            // Each villager becomes "link, ", and the last separator is removed afterwards. For
            // example, two villagers give "L1, L2, ", which becomes "L1, L2".
            if (Villagers.Count > 0)
            {
                for (int i = 0;i < Villagers.Count;i++)
                {
                    villagerTextLinkText = TownJournalTextLink.Format(TownJournalTextLink.GetTextLinkFormat(villagerTextLink.ActionId), ImportanceColorHex, Villagers[i].Id, Villagers[i].Identity.FullName);
                    villagerStringBuilder.Append(villagerTextLinkText + formatSeparator);
                }
                // Removes exactly the two characters of the final ", ".
                villagerStringBuilder.Remove(villagerStringBuilder.Length - formatSeparator.Length, formatSeparator.Length);
            }

            string traitSourceText = string.Empty;
            if (traitSource != null)
            {
                // Source text is rendered with TextLinkNotColoredColor rather than the importance
                // colour.
                traitSourceText = string.Format(traitSourceFormat, traitSource.GetLocalizedText(TextLinkNotColoredColor));
            }
            string text;
            // One villager selects TextKey; two or more select villagerPluralTextKey.
            if (Villagers.Count == 1)
            {
                // Placeholders: colour, villager name links, trait name, source text or an empty
                // string.
                text = Localizer.Format(TextKey, ImportanceColorHex, villagerStringBuilder, Localizer.Get(Trait.NameLocaKey), traitSourceText);
            }
            else
            {
                text = Localizer.Format(villagerPluralTextKey, ImportanceColorHex, villagerStringBuilder, Localizer.Get(Trait.NameLocaKey), traitSourceText);
            }
            return text;
        }

        public Villager[] GetVillagers()
        {
            // Returns a new array, so changes to it do not affect the stored list.
            return Villagers.ToArray();
        }
    }
}
