/*
 * Adds a journal entry when a villager's trait is replaced by another, naming the removed and
 * added traits and, optionally, the source of the change. The template listens to
 * TraitsOwner.OnTraitReplaced and ignores villagers that are not yet initialised. Otherwise it
 * makes a dated copy holding the villager, both traits and the source, and adds it to the town
 * journal. A source may override the entry's importance and adds a piece of text formatted through
 * traitSourceFormat.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using TPLib.Localization;

    using UnityEngine;
    
    using TraitOwner = Run.Villager.Trait.TraitsOwner;
    using Trait = Run.Villager.Trait.Trait;
    using TraitSource = Run.Villager.TraitSource.TraitSource;
    using Villager = Run.Villager.Villager;
    using Application.Localisation;

    [CreateAssetMenuAttribute(fileName = "Villager Trait Replaced", menuName = "Kingdom/Town Journal/Villager/Trait Replaced", order = 0)]
    public class TownJournalVillagerTraitReplaced : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Format string whose {0} receives the trait source's localised text.
        /// </summary>
        [SerializeField] private string traitSourceFormat;

        Trait traitAdded;
        Trait traitRemoved;
        TraitSource traitSource;

        Villager villager;

        /// <summary>
        /// A source that overrides importance replaces the base importance; a null source or a
        /// source that does not override keeps the base importance.
        /// </summary>
        public override TownJournalFilter Importance => (traitSource == null || !traitSource.OverrideTownJournalImportance) ? base.Importance : traitSource.OverriddenTownJournalImportance;

        public override void AddListener()
        {
            TraitOwner.OnTraitReplaced += CreateJournalEntry;
        }

        public override void Copy(TownJournalEntry entry)
        {
            base.Copy(entry);
            var newEntry = entry as TownJournalVillagerTraitReplaced;
            // Only the format string is copied beyond the base state; the event data is set
            // afterwards on the new instance.
            traitSourceFormat = newEntry.traitSourceFormat;
        }

        public override void RemoveListener()
        {
            TraitOwner.OnTraitReplaced -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return CreateInstance<TownJournalVillagerTraitReplaced>();
        }

        public void CreateJournalEntry(Villager villager, Trait traitAdded, Trait traitRemoved, TraitSource traitSource)
        {
            // Replacements on villagers that are not initialised produce no entry.
            if(!villager.IsInitialized)
            {
                return;
            }

            var townJournalVillagerTraitReplaced = CreateInstance() as TownJournalVillagerTraitReplaced;
            townJournalVillagerTraitReplaced.Copy(this);
            townJournalVillagerTraitReplaced.SetDateTime(TPLib.TPSingleton<Kingdom.Run.Timing.TimeManager>.Instance.CurrentDate);
            townJournalVillagerTraitReplaced.traitAdded = traitAdded;
            townJournalVillagerTraitReplaced.traitRemoved = traitRemoved;
            townJournalVillagerTraitReplaced.traitSource = traitSource;
            townJournalVillagerTraitReplaced.villager = villager;

            TPLib.TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(townJournalVillagerTraitReplaced);
        }

        protected override string GetLocalizedTextContent()
        {
            string traitSourceText = string.Empty;
            if (traitSource != null)
            {
                // Source text uses TextLinkNotColoredColor, not the importance colour.
                traitSourceText = string.Format(traitSourceFormat, traitSource.GetLocalizedText(TextLinkNotColoredColor));
            }

            // Placeholders: colour, villager id, removed trait name, added trait name, source text
            // or an empty string.
            string text = Localizer.Format(TextKey, ImportanceColorHex, villager.Id, Localizer.Get(traitRemoved.NameLocaKey), Localizer.Get(traitAdded.NameLocaKey), traitSourceText);

            return TPLib.TPSingleton<TextFormattingManager>.Instance.Format(text, villager);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { villager };
        }
    }
}
