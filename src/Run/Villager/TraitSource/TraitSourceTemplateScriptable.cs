/*
 * Trait source defined as its own asset and identified by a string id. It builds TraitSource
 * instances the same way the serializable templates do, but derives the name key from its id
 * rather than from another object.
 */
using Kingdom.Application.Generic.ScriptableData;
using Kingdom.Run.Town.TownJournal;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Villager.TraitSource
{
    [CreateAssetMenu(fileName = "Trait Source 01", menuName = "Kingdom/Trait/Trait Source", order = 0)]
    public class TraitSourceTemplateScriptable : SerializedScriptableObject, IIdentifiableScriptableObject
    {
        [SerializeField] bool overrideTownJournalImportance = default;
        [SerializeField] TownJournalFilter overriddenTownJournalImportance = default;
        
        [SerializeField] string id = string.Empty;
        
        public string IdentifierId => this.id;
        public bool IdentifierIdVisible => false;
        public bool OoverrideTownJournalImportance => overrideTownJournalImportance;
        public TownJournalFilter OverriddenTownJournalImportance => overriddenTownJournalImportance;

        /// <summary>
        /// The key is built from the id; for example, an id of Harvest gives
        /// TraitSource_Name_Harvest.
        /// </summary>
        public string NameLocaKey => $"TraitSource_Name_{id}";

        public TraitSource GetTraitSourceInstance() {
            // Each call returns a new instance without a text link, carrying this asset's name key
            // and override flag.
            var returnTraitSource = new TraitSource()
            {
                HasTextLink = false,
                NameLocaKey = NameLocaKey,
                OverrideTownJournalImportance = overrideTownJournalImportance
            };

            // As in the template base, the filter is copied only when the override is enabled.
            if (returnTraitSource.OverrideTownJournalImportance)
            {
                returnTraitSource.OverriddenTownJournalImportance = overriddenTownJournalImportance;
            }

            return returnTraitSource;
        }
    }
}
