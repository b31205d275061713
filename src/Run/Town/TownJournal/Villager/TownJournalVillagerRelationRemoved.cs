/*
 * Logs each relation-removed event as a dated town journal entry for a trait and the two villagers
 * it linked. The asset from the menu is a template subscribed to a static event. Each call
 * produces a separate instance, which gets the template's settings through Copy, the current date
 * and the event's values, and is then added to the town journal. Text and villagers are read back
 * from that instance on demand.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;

namespace Kingdom.Run.Town.TownJournal.Villager
{
    [CreateAssetMenu(fileName = "Villager Relation Removed", menuName = "Kingdom/Town Journal/Villager/Relation Removed")]
    public class TownJournalVillagerRelationRemoved : TownJournalEntry, IJournalEntryWithVillager
    {
        #region Private
        private Kingdom.Run.Villager.Trait.Trait trait;
        private Kingdom.Run.Villager.Villager coupleOwner;
        private Kingdom.Run.Villager.Villager couplePartner;
        #endregion

        public override void AddListener()
        {
            // Calling this twice without RemoveListener subscribes twice, so each removal would be
            // journaled twice.
            SocialRelationOwner.OnRelationRemoved += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            SocialRelationOwner.OnRelationRemoved -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerRelationRemoved>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Kingdom.Run.Villager.Trait.Trait trait)
        {
            // Copy runs before the event fields are assigned, so those fields always hold the
            // values of this removal.
            TownJournalVillagerRelationRemoved entry = CreateInstance() as TownJournalVillagerRelationRemoved;
            entry.Copy(this);
            entry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);

            entry.coupleOwner = villagerA;
            entry.couplePartner = villagerB;
            entry.trait = trait;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(entry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The trait name is localized before formatting. The arguments are color, trait name,
            // owner Id, partner Id.
            var text = Localizer.Format(TextKey, ImportanceColorHex, Localizer.Get(trait.NameLocaKey), coupleOwner.Id, couplePartner.Id);
            return TPSingleton<TextFormattingManager>.Instance.Format(text, coupleOwner, couplePartner);
        }

        public Kingdom.Run.Villager.Villager[] GetVillagers()
        {
            return new Kingdom.Run.Villager.Villager[] { coupleOwner, couplePartner };
        }
    }
}
