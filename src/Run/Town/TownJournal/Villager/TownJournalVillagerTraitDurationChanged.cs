/*
 * Logs a town journal entry each time the duration of a villager's trait changes, skipping
 * villagers that are not yet initialized. The menu asset acts as a template subscribed to a static
 * event. For each accepted call it builds a new instance, copies the template, dates it, stores
 * the trait and villager, and adds it to the town journal. Text and the single villager come from
 * those stored fields when the journal asks.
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
    [CreateAssetMenu(fileName = "Villager Trait Duration Changed", menuName = "Kingdom/Town Journal/Villager/Trait Duration Changed")]
    public class TownJournalVillagerTraitDurationChanged : TownJournalEntry, IJournalEntryWithVillager
    {
        #region Private
        private Kingdom.Run.Villager.Trait.Trait trait;
        private Kingdom.Run.Villager.Villager villager;
        #endregion

        public override void AddListener()
        {
            // Every extra subscription without a matching RemoveListener adds one more entry per
            // duration change.
            TraitsOwner.OnTraitDurationChanged += CreateJournalEntry;
        }

        public override void RemoveListener()
        {
            TraitsOwner.OnTraitDurationChanged -= CreateJournalEntry;
        }

        public override TownJournalEntry CreateInstance()
        {
            return ScriptableObject.CreateInstance<TownJournalVillagerTraitDurationChanged>();
        }

        public void CreateJournalEntry(Kingdom.Run.Villager.Villager villager, Kingdom.Run.Villager.Trait.Trait trait)
        {
            // Changes on villagers whose IsInitialized is false produce no entry, and no instance
            // is created for them.
            if (!villager.IsInitialized)
                return;

            TownJournalVillagerTraitDurationChanged entry = CreateInstance() as TownJournalVillagerTraitDurationChanged;
            entry.Copy(this);
            entry.SetDateTime(TPSingleton<TimeManager>.Instance.CurrentDate);

            entry.trait = trait;
            entry.villager = villager;

            TPSingleton<TownManager>.Instance.TownJournalOwner.AddEntry(entry);
        }

        protected override string GetLocalizedTextContent()
        {
            // The arguments are color, villager Id and localized trait name. The result is then
            // passed with the villager to the shared text formatter.
            string text = Localizer.Format(TextKey, ImportanceColorHex, villager.Id, Localizer.Get(trait.NameLocaKey));
            return TPSingleton<TextFormattingManager>.Instance.Format(text, villager);
        }

        public Kingdom.Run.Villager.Villager[] GetVillagers()
        {
            return new Kingdom.Run.Villager.Villager[] { villager };
        }
    }
}
