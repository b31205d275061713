/*
 * Writes a dated town journal entry whenever one of a villager's traits becomes permanent. The
 * menu-created asset is a template that listens to a static event. Each call creates a new
 * instance, copies the template into it, sets the current date, stores the villager and trait, and
 * adds it to the town journal. The entry's text and its single villager are read back from those
 * fields.
 */
using TPLib;
using TPLib.Localization;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;

namespace Kingdom.Run.Town.TownJournal.Villager
{
    [CreateAssetMenu(fileName = "Villager Trait Become Permanent", menuName = "Kingdom/Town Journal/Villager/Trait Become Permanent")]

    public class TownJournalVillagerTraitBecomePermanent : TownJournalEntry, IJournalEntryWithVillager
    {
        #region Private
        private Kingdom.Run.Villager.Trait.Trait trait;
        private Kingdom.Run.Villager.Villager villager;
        #endregion

        public override void AddListener()
        {
            // This is a static event, so AddListener and RemoveListener must be paired, or entries
            // get duplicated.
            TraitsOwner.OnTraitBecomePermanent += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            TraitsOwner.OnTraitBecomePermanent -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerTraitBecomePermanent>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Villager villager, Kingdom.Run.Villager.Trait.Trait trait)
        {
            // A fresh instance keeps the template free of event data. Copy and the date come
            // before the villager and trait are set.
            TownJournalVillagerTraitBecomePermanent entry = CreateInstance() as TownJournalVillagerTraitBecomePermanent;
            entry.Copy(this);
            entry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);
            entry.villager = villager;
            entry.trait = trait;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(entry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The arguments are the color, the villager Id and the localized trait name, in that
            // order.
            string text = Localizer.Format(TextKey, ImportanceColorHex, villager.Id, Localizer.Get(trait.NameLocaKey));
            return TPSingleton<TextFormattingManager>.Instance.Format(text, villager);
        }

        public Kingdom.Run.Villager.Villager[] GetVillagers()
        {
            return new Kingdom.Run.Villager.Villager[] { villager };
        }
    }
}
