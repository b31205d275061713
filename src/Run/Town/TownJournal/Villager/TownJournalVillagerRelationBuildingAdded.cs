/*
 * Turns each relation-added-from-building event into a dated town journal entry naming two
 * villagers, a trait and a building. The asset made from the menu acts as a template. AddListener
 * subscribes it to a static event. Each event call then builds a new instance, copies the template
 * into it, stamps the current date, stores the four event values and hands it to the town journal.
 * The stored values are read later, when the journal asks for the entry's text or its villagers.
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
    [CreateAssetMenu(fileName = "Villager Relation Building Added", menuName = "Kingdom/Town Journal/Villager/Relation Building Added")]
    public class TownJournalVillagerRelationBuildingAdded : TownJournalEntry, IJournalEntryWithVillager
    {
        #region Private
        private Building.Building building;
        private Kingdom.Run.Villager.Trait.Trait trait;
        private Kingdom.Run.Villager.Villager coupleOwner;
        private Kingdom.Run.Villager.Villager couplePartner;
        #endregion

        public override void AddListener()
        {
            // The event is static, so calling this twice without RemoveListener makes every event
            // create two entries.
            SocialRelationOwner.OnRelationAddedFromBuilding += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            SocialRelationOwner.OnRelationAddedFromBuilding -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerRelationBuildingAdded>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Kingdom.Run.Villager.Trait.Trait trait,
            Building.Building building)
        {
            // The event data goes into a fresh instance, so the template asset keeps no per-event
            // state. Copy runs before the event fields are assigned, so those fields always end up
            // holding this event's values.
            TownJournalVillagerRelationBuildingAdded entry = CreateInstance() as TownJournalVillagerRelationBuildingAdded;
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
            // The arguments go in a fixed order: color, localized trait name, owner Id, partner
            // Id, building Id, localized building name. The text at TextKey has to follow that
            // order.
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
