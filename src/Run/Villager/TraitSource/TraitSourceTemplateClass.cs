/*
 * Serializable base for trait source templates edited in the inspector. Subclasses only supply the
 * name localization key, and GetTraitSourceInstance turns the template into a fresh TraitSource
 * carrying that key and the journal importance override.
 */
using System;
using Kingdom.Run.Town.TownJournal;
using UnityEngine;

namespace Kingdom.Run.Villager.TraitSource
{
    [Serializable]
    public abstract class TraitSourceTemplateClass
    {
        [SerializeField] bool overrideTownJournalImportance = default;
        [SerializeField] TownJournalFilter overriddenTownJournalImportance = default;

        public abstract string NameLocaKey { get; }
        public bool OverrideTownJournalImportance =>overrideTownJournalImportance ;
        public TownJournalFilter OverriddenTownJournalImportance => overriddenTownJournalImportance;
   
        public virtual TraitSource GetTraitSourceInstance()
        {
            // Each call creates a new instance with no text link; subclasses call this first and
            // then set their own fields on the result.
            var returnTraitSource = new TraitSource()
            {
                HasTextLink = false,
                NameLocaKey = NameLocaKey,
                OverrideTownJournalImportance = OverrideTownJournalImportance
            };

            // The overridden importance is copied only when the override flag is set; otherwise
            // the instance keeps the field's default.
            if (returnTraitSource.OverrideTownJournalImportance)
            {
                returnTraitSource.OverriddenTownJournalImportance = OverriddenTownJournalImportance;
            }

            return returnTraitSource;
        }
    }
}
