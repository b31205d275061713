/*
 * Turns each relation-removed-from-building event into a dated town journal entry for the two
 * villagers, the trait and the building involved. The asset made from the menu is the template
 * that listens to a static event. For every call it creates a new instance, copies itself into it,
 * sets the current date and stores the event values, then passes the entry to the town journal.
 * Text is built only when the journal asks for it, from those stored references.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;

namespace Kingdom.Run.Town.TownJournal.Villager
{
    [CreateAssetMenu(fileName = "Villager Relation Building Removed", menuName = "Kingdom/Town Journal/Villager/Relation Building Removed")]
    public class TownJournalVillagerRelationBuildingRemoved : TownJournalEntry, IJournalEntryWithVillager
    {
        #region Private
        private Building.Building building;
        private Kingdom.Run.Villager.Trait.Trait trait;
        private Kingdom.Run.Villager.Villager coupleOwner;
        private Kingdom.Run.Villager.Villager couplePartner;
        #endregion

        public override void AddListener()
        {
            // This is a static event, so each AddListener must be matched by one RemoveListener.
            // Otherwise the template keeps creating entries, once per subscription.
            SocialRelationOwner.OnRelationRemovedFromBuilding += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            SocialRelationOwner.OnRelationRemovedFromBuilding -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerRelationBuildingRemoved>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Kingdom.Run.Villager.Trait.Trait trait,
            Building.Building building)
        {
            // A new instance is filled instead of this template. Copy comes first, so the
            // villager, trait and building fields assigned below always win.
            TownJournalVillagerRelationBuildingRemoved entry = CreateInstance() as TownJournalVillagerRelationBuildingRemoved;
            entry.Copy(this);
            entry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);

            entry.coupleOwner = villagerA;
            entry.couplePartner = villagerB;
            entry.trait = trait;
            entry.building = building;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(entry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The argument order matches the added-from-building entry: color, localized trait
            // name, the two villager Ids, building Id, localized building name.
            var text = Localizer.Format(TextKey, ImportanceColorHex,
                Localizer.Get(trait.NameLocaKey), coupleOwner.Id, couplePartner.Id, building.Id,
                Localizer.Get(building.NameLocaKey));
            return TPSingleton<TextFormattingManager>.Instance.Format(text, coupleOwner, couplePartner);
        }

        public Kingdom.Run.Villager.Villager[] GetVillagers()
        {
            return new Kingdom.Run.Villager.Villager[] { coupleOwner, couplePartner };
        }
    }
}
