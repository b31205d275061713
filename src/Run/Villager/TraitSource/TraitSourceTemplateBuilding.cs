/*
 * Builds trait source data for a source tied to a building. The name key comes from the building.
 * When that is enabled and a link is assigned, the base instance also gets a town journal text
 * link that points at the building.
 */
using System;
using Kingdom.Run.Building;
using Kingdom.Run.Town.TownJournal.TextLink;
using UnityEngine;

namespace Kingdom.Run.Villager.TraitSource
{
    [Serializable]
    public class TraitSourceTemplateBuilding : TraitSourceTemplateClass
    {
        [SerializeField] Building.Building building = default;
        [SerializeField] bool useTownJournalTextLink = default;
        [SerializeField] Town.TownJournal.TextLink.TownJournaBuildingPopupTextLink textLink = default;
        public Town.TownJournal.TextLink.TownJournalTextLink TextLink => textLink;
        public bool UseTownJournalTextLink => useTownJournalTextLink;
        /// <summary>
        /// Falls back to an empty key when no building is assigned.
        /// </summary>
        public override string NameLocaKey => building != null ? building.NameLocaKey : string.Empty;
        
        public override TraitSource GetTraitSourceInstance() {
            var returnTraitSource = base.GetTraitSourceInstance();
            if (UseTownJournalTextLink && TextLink != null) {
                returnTraitSource.HasTextLink = true;
                // The link text is the plain-style format for the link's action id, and the
                // building's Id is stored alongside it as the link parameter.
                returnTraitSource.TextLink = Town.TownJournal.TextLink.TownJournalTextLink.GetPlainStyleTextLinkFormat(TextLink.ActionId);
                returnTraitSource.TextLinkParam = building.Id;
            }

            return returnTraitSource;
        }
    }
}
