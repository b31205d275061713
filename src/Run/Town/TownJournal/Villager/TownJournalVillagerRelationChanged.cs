/*
 * Logs each relation-added event as a town journal entry holding the trait and the two villagers
 * it links. The menu asset serves as a template subscribed to a static event. On each call it
 * creates, copies and dates a new instance, records the event's villagers and trait, and adds the
 * instance to the town journal. The journal later reads the text and the villager pair back from
 * that instance.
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
    [CreateAssetMenu(fileName = "Villager Relation Changed", menuName = "Kingdom/Town Journal/Villager/Relation Changed")]

    public class TownJournalVillagerRelationChanged : TownJournalEntry, IJournalEntryWithVillager
    {
        #region Private
        private Kingdom.Run.Villager.Trait.Trait trait;
        private Kingdom.Run.Villager.Villager coupleOwner;
        private Kingdom.Run.Villager.Villager couplePartner;
        #endregion

        public override void AddListener()
        {
            // Despite the class name, this subscribes to OnRelationAdded. Subscriptions stack, so
            // a repeated call doubles the entries.
            SocialRelationOwner.OnRelationAdded += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            SocialRelationOwner.OnRelationAdded -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerRelationChanged>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Kingdom.Run.Villager.Trait.Trait trait)
        {
            // The template itself is never written with event values. Each event gets its own
            // instance, set after Copy.
            TownJournalVillagerRelationChanged entry = CreateInstance() as TownJournalVillagerRelationChanged;
            entry.Copy(this);
            entry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);

            entry.coupleOwner = villagerA;
            entry.couplePartner = villagerB;
            entry.trait = trait;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(entry);
        }

        protected override string GetLocalizedTextContent()
        {
            // Here the trait's Id is passed as the argument, not a localized name. The text at
            // TextKey then receives color, trait Id, owner Id and partner Id in that order.
            var text = Localizer.Format(TextKey, ImportanceColorHex, trait.Id, coupleOwner.Id, couplePartner.Id);
            return TPSingleton<TextFormattingManager>.Instance.Format(text, coupleOwner, couplePartner);
        }

        public Kingdom.Run.Villager.Villager[] GetVillagers()
        {
            return new Kingdom.Run.Villager.Villager[] { coupleOwner, couplePartner };
        }
    }
}
