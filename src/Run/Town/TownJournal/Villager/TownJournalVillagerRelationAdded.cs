/*
 * Records a journal entry whenever a social relation is added between two villagers. While its
 * listener is attached, the template creates an instance per event that copies its settings,
 * stamps the current date, stores both villagers and the relation's trait, and adds it to the town
 * journal. The text gives the localized trait name followed by both villager ids.
 */
namespace Kingdom.Run.Town.TownJournal.Villager
{
    using Kingdom.Application.Localisation;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.SocialRelation;
    using Kingdom.Run.Villager.Trait;
    using TPLib;
    using TPLib.Localization;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Villager Relation Added", menuName = "Kingdom/Town Journal/Villager/Relation Added", order = 0)]
    public class TownJournalVillagerRelationAdded : TownJournalEntry, IJournalEntryWithVillager
    {
        /// <summary>
        /// Set only on instances created from an event; the template leaves them unset.
        /// </summary>
        Trait trait;
        Villager coupleOwner;
        Villager couplePartner;

        #region Public Methods
        public override void AddListener()
        {
            SocialRelationOwner.OnRelationAdded += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            SocialRelationOwner.OnRelationAdded -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerRelationAdded>();
        }

        /// <summary>
        /// The first villager of the event is stored as coupleOwner and the second as
        /// couplePartner; that order is kept in the text and in GetVillagers.
        /// </summary>
        public void CreateJournalEntry(Villager villagerA, Villager villagerB, Trait trait)
        {
            TownJournalVillagerRelationAdded newEntry = CreateInstance() as TownJournalVillagerRelationAdded;

            // Copy runs before the event data is set, so template values cannot overwrite it.
            newEntry.Copy(this);
            newEntry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);
            newEntry.coupleOwner = villagerA;
            newEntry.couplePartner = villagerB;
            newEntry.trait = trait;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(newEntry);
        }
        #endregion
        #region Protected Methods
        protected override string GetLocalizedTextContent()
        {
            // Argument order is color, localized trait name, first villager id, second villager
            // id.
            string journalText = Localizer.Format(TextKey, ImportanceColorHex, Localizer.Get(trait.NameLocaKey), coupleOwner.Id, couplePartner.Id); 

            // Both villagers are passed so each id in the text can be formatted.
            return TPSingleton<TextFormattingManager>.Instance.Format(journalText, coupleOwner, couplePartner);
        }

        public Villager[] GetVillagers()
        {
            return new Villager[] { coupleOwner, couplePartner };
        }
        #endregion
    }
}
