/*
 * Holds where a trait came from and turns it into display text. The text is the localized name,
 * wrapped in a town journal text link when HasTextLink is set. The journal importance override
 * properties are only stored here.
 */
using Kingdom.Run.Town.TownJournal;
using Kingdom.Run.Town.TownJournal.TextLink;
using TPLib.Localization;

namespace Kingdom.Run.Villager.TraitSource
{
    public class TraitSource
    {
        public bool HasTextLink { get; set; }
        public string TextLink { get; set; }
        public string TextLinkParam { get; set; }
        public string NameLocaKey { get; set; }
        public bool OverrideTownJournalImportance { get; set; }
        public TownJournalFilter OverriddenTownJournalImportance { get; set; }
        
        /// <summary>
        /// Returns the localized name alone unless HasTextLink is set. linkColor is passed through
        /// to the link formatter and defaults to FFFFFF.
        /// </summary>
        public virtual string GetLocalizedText(string linkColor = "FFFFFF")
        {
            if (this.HasTextLink)
            {
#pragma warning disable 618
                return TownJournalTextLink.Format(this.TextLink, linkColor, this.TextLinkParam, Localizer.Get(this.NameLocaKey));
#pragma warning restore 618
            }

#pragma warning disable 618
            return Localizer.Get(this.NameLocaKey);
#pragma warning restore 618
        }
    }
}
