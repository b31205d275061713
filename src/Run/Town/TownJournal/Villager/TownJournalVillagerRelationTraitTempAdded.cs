/*
 * Journals each event where a trait is added to a relation between two villagers, one entry per
 * event. A menu-created asset acts as the template and listens to a static event. Every call
 * creates a new instance, copies the template into it, dates it with the current date, stores both
 * villagers and the trait, and adds it to the town journal. The stored values drive the entry's
 * text and its villager list later.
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
    [CreateAssetMenu(fileName = "Villager Relation Trait Temp Added",
    menuName = "Kingdom/Town Journal/Villager/Relation Trait Temp Added")]

    public class TownJournalVillagerRelationTraitTempAdded : TownJournalEntry, IJournalEntryWithVillager
    {
        #region Private
        private Kingdom.Run.Villager.Trait.Trait trait;
        private Kingdom.Run.Villager.Villager coupleOwner;
        private Kingdom.Run.Villager.Villager couplePartner;
        #endregion

        public override void AddListener()
        {
            // The listener is a static event handler. Without a matching RemoveListener it keeps
            // firing for this template.
            SocialRelationOwner.OnRelationTraitAdded += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            SocialRelationOwner.OnRelationTraitAdded -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerRelationTraitTempAdded>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Villager villagerA, Kingdom.Run.Villager.Villager villagerB, Kingdom.Run.Villager.Trait.Trait trait)
        {
            // Event values go only to the new instance. Copy precedes them, so they can't be
            // overwritten by template data.
            TownJournalVillagerRelationTraitTempAdded entry = CreateInstance() as TownJournalVillagerRelationTraitTempAdded;
            entry.Copy(this);
            entry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);

            entry.coupleOwner = villagerA;
            entry.couplePartner = villagerB;
            entry.trait = trait;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(entry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The arguments are the color, the localized trait name and the two villager Ids. The
            // combined text then goes to the shared formatter with both villagers.
            var text = Localizer.Format(TextKey, ImportanceColorHex,
                Localizer.Get(trait.NameLocaKey), coupleOwner.Id, couplePartner.Id);
            return TPSingleton<TextFormattingManager>.Instance.Format(text, coupleOwner, couplePartner);
        }

        public Kingdom.Run.Villager.Villager[] GetVillagers()
        {
            return new Kingdom.Run.Villager.Villager[] { coupleOwner, couplePartner };
        }
    }
}
